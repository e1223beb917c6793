// Placeholder: skinned player/goalie effect (opaque meshes). Blank shading; parameters as the code uses them.
float4x4 mViewProjection;
float4x4 mView;
float4x4 offset;
float4x4 Bones[28];
texture Texture;
texture NormalMap;
sampler TextureSampler = sampler_state { Texture = <Texture>; };
sampler NormalSampler = sampler_state { Texture = <NormalMap>; };

struct VSInput
{
    float4 Position : POSITION0;
    float3 Normal : NORMAL0;
    float2 TexCoord : TEXCOORD0;
    float4 BoneIndices : BLENDINDICES0;
    float4 BoneWeights : BLENDWEIGHT0;
};

struct VSOutput
{
    float4 Position : POSITION0;
    float2 TexCoord : TEXCOORD0;
};

VSOutput VS(VSInput input)
{
    VSOutput output;
    float4x4 skin = Bones[input.BoneIndices.x] * input.BoneWeights.x;
    output.Position = mul(mul(mul(input.Position, offset), skin), mViewProjection);
    output.TexCoord = input.TexCoord;
    return output;
}

float4 PS(VSOutput input) : COLOR0
{
    return tex2D(TextureSampler, input.TexCoord) + tex2D(NormalSampler, input.TexCoord) * 0;
}

technique SkinnedModel
{
    pass P0
    {
        VertexShader = compile vs_2_0 VS();
        PixelShader = compile ps_2_0 PS();
    }
}
