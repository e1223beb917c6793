// Placeholder: bloom combine (loaded, never applied). Blank shading.
sampler BloomSampler : register(s0);

float4 PS(float2 texCoord : TEXCOORD0) : COLOR0
{
    return tex2D(BloomSampler, texCoord);
}

technique BloomCombine
{
    pass P0
    {
        PixelShader = compile ps_2_0 PS();
    }
}
