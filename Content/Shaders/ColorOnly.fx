// Placeholder: debug line effect (VertexPositionColor). Blank shading; parameters as the code uses them.
float4x4 mWorld;

struct VSOutput
{
    float4 Position : POSITION0;
    float4 Color : COLOR0;
};

VSOutput VS(float4 position : POSITION0, float4 color : COLOR0)
{
    VSOutput output;
    output.Position = mul(position, mWorld);
    output.Color = color;
    return output;
}

float4 PS(VSOutput input) : COLOR0
{
    return input.Color;
}

technique ColorOnly
{
    pass P0
    {
        VertexShader = compile vs_2_0 VS();
        PixelShader = compile ps_2_0 PS();
    }
}
