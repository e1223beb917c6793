// Placeholder: skinned player shadow effect. Blank shading; parameters as the code uses them.
float4x4 mViewProjection;
float4x4 mView;
float4x4 offset;
float4x4 Bones[28];

float4 VS(float4 position : POSITION0, float4 indices : BLENDINDICES0, float4 weights : BLENDWEIGHT0) : POSITION0
{
    float4x4 skin = Bones[indices.x] * weights.x;
    return mul(mul(mul(position, offset), skin), mViewProjection);
}

float4 PS() : COLOR0
{
    return float4(0, 0, 0, 0.5);
}

technique SkinnedShadow
{
    pass P0
    {
        VertexShader = compile vs_2_0 VS();
        PixelShader = compile ps_2_0 PS();
    }
}
