// Placeholder: crowd billboards (VertexPositionNormalTexture: centre, corner offset, atlas uv). Unlit, GLSL below;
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

/*glsl VS
uniform vec4 mViewProjection[4];
uniform vec4 mView[4];
uniform vec4 ShirtColor[55];
uniform vec4 PantColor[55];
attribute vec4 POSITION0;
attribute vec4 NORMAL0;
attribute vec4 TEXCOORD0;
varying vec2 texCoord;
varying vec3 color;
void main()
{
	vec3 right = mView[0].xyz;
	gl_Position = Fixup(MUL(POSITION0 + vec4(right * NORMAL0.x + vec3(0.0, NORMAL0.y, 0.0), 0.0), mViewProjection, 0));
	texCoord = TEXCOORD0.xy;
	int i = int(NORMAL0.z * 54.0);
	color = ShirtColor[i].rgb + PantColor[i].rgb;
}
*/

/*glsl PS
uniform sampler2D TextureSampler;
varying vec2 texCoord;
varying vec3 color;
void main()
{
	gl_FragColor = texture2D(TextureSampler, texCoord) * vec4(color, 1.0);
}
*/
