// Placeholder: bloom blur (loaded, never applied; the code reads SampleWeights' element count). Blank shading.
float SampleWeights[15];
float2 SampleOffsets[15];
sampler TextureSampler : register(s0);

float4 PS(float2 texCoord : TEXCOORD0) : COLOR0
{
    float4 c = 0;
    for (int i = 0; i < 15; i++)
    {
        c += tex2D(TextureSampler, texCoord + SampleOffsets[i]) * SampleWeights[i];
    }
    return c;
}

technique GaussianBlur
{
    pass P0
    {
        PixelShader = compile ps_2_0 PS();
    }
}
