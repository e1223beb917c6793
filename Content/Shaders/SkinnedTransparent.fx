// Placeholder: skinned transparent meshes (vizor, stick net). Blank shading; parameters as the code uses them.
float4x4 mViewProjection;
float4x4 mView;
float4x4 offset;
float4x4 Bones[28];
texture Texture;
sampler TextureSampler = sampler_state { Texture = <Texture>; };

struct VSOutput
{
    float4 Position : POSITION0;
    float2 TexCoord : TEXCOORD0;
};

VSOutput VS(float4 position : POSITION0, float2 texCoord : TEXCOORD0, float4 indices : BLENDINDICES0, float4 weights : BLENDWEIGHT0)
{
    VSOutput output;
    float4x4 skin = Bones[indices.x] * weights.x;
    output.Position = mul(mul(mul(position, offset), skin), mViewProjection);
    output.TexCoord = texCoord;
    return output;
}

float4 PS(VSOutput input) : COLOR0
{
    return tex2D(TextureSampler, input.TexCoord);
}

technique SkinnedTransparent
{
    pass P0
    {
        VertexShader = compile vs_2_0 VS();
        PixelShader = compile ps_2_0 PS();
    }
}
