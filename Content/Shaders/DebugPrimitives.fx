// Placeholder: debug sphere/cube effect. Blank shading; parameters as the code uses them (the sphere model is
// registered with the effect pool, which expects both camera matrices).
float4x4 mViewProjection;
float4x4 mView;
float4x4 mWorld;
float3 Color;

float4 VS(float4 position : POSITION0) : POSITION0
{
    return mul(mul(position, mWorld), mViewProjection);
}

float4 PS() : COLOR0
{
    return float4(Color, 1);
}

technique DebugPrimitives
{
    pass P0
    {
        VertexShader = compile vs_2_0 VS();
        PixelShader = compile ps_2_0 PS();
    }
}
