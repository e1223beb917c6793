// Placeholder: bloom extract (loaded, never applied). Blank shading.
sampler TextureSampler : register(s0);

float4 PS(float2 texCoord : TEXCOORD0) : COLOR0
{
    return tex2D(TextureSampler, texCoord);
}

technique BloomExtract
{
    pass P0
    {
        PixelShader = compile ps_2_0 PS();
    }
}
