// Placeholder: ball shadow effect. Blank shading; parameters as the code uses them.
float4x4 mViewProjection;
float4x4 mView;
float4x4 mWorld;

float4 VS(float4 position : POSITION0) : POSITION0
{
    return mul(mul(position, mWorld), mViewProjection);
}

float4 PS() : COLOR0
{
    return float4(0, 0, 0, 0.5);
}

technique BallShadow
{
    pass P0
    {
        VertexShader = compile vs_2_0 VS();
        PixelShader = compile ps_2_0 PS();
    }
}
