// Placeholder: SpriteBatch pixel shader that tints the two colour masks (s0 = batch texture, s1 = Textures[1]).
// Only a pixel shader, so SpriteBatch's own vertex shader stays. Blank shading.
float4 Color1;
float4 Color2;
sampler s0 : register(s0);
sampler s1 : register(s1);

float4 PS(float4 color : COLOR0, float2 texCoord : TEXCOORD0) : COLOR0
{
    return (tex2D(s0, texCoord) * Color1 + tex2D(s1, texCoord) * Color2) * color;
}

technique customColor
{
    pass P0
    {
        PixelShader = compile ps_2_0 PS();
    }
}
