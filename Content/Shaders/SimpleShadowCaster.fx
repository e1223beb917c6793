// Placeholder: shadow-map caster (loaded, never applied). Blank shading.
float4 VS(float4 position : POSITION0) : POSITION0
{
    return position;
}

float4 PS() : COLOR0
{
    return 0;
}

technique SimpleShadowCaster
{
    pass P0
    {
        VertexShader = compile vs_2_0 VS();
        PixelShader = compile ps_2_0 PS();
    }
}
