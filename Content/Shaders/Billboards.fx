// Placeholder: crowd billboards (VertexPositionNormalTexture: centre, corner offset, atlas uv). Blank shading;
// parameters as the code uses them.
float4x4 mViewProjection;
float4x4 mView;
float3 ShirtColor[55];
float3 PantColor[55];
texture Texture;
sampler TextureSampler = sampler_state { Texture = <Texture>; };

struct VSOutput
{
    float4 Position : POSITION0;
    float2 TexCoord : TEXCOORD0;
    float3 Color : COLOR0;
};

VSOutput VS(float4 position : POSITION0, float3 corner : NORMAL0, float2 texCoord : TEXCOORD0)
{
    VSOutput output;
    float3 right = float3(mView._11, mView._21, mView._31);
    output.Position = mul(position + float4(right * corner.x + float3(0, corner.y, 0), 0), mViewProjection);
    output.TexCoord = texCoord;
    output.Color = ShirtColor[corner.z * 54] + PantColor[corner.z * 54];
    return output;
}

float4 PS(VSOutput input) : COLOR0
{
    return tex2D(TextureSampler, input.TexCoord) * float4(input.Color, 1);
}

technique Billboards
{
    pass P0
    {
        VertexShader = compile vs_2_0 VS();
        PixelShader = compile ps_2_0 PS();
    }
}
