// Placeholder: the stadium's material effect (every stadium mesh part). ModelMesh.Draw sets no matrices, so the
// effect takes its camera from the effect pool (mViewProjection, mView); geometry is in world space.
// Unlit, GLSL below; parameters as the code uses them.
float4x4 mViewProjection;
float4x4 mView;
float3 Color;
texture Texture;
texture EnvironmentMap;
sampler TextureSampler = sampler_state { Texture = <Texture>; };
sampler EnvironmentSampler = sampler_state { Texture = <EnvironmentMap>; };

struct VSOutput
{
    float4 Position : POSITION0;
    float2 TexCoord : TEXCOORD0;
};

VSOutput VS(float4 position : POSITION0, float2 texCoord : TEXCOORD0)
{
    VSOutput output;
    output.Position = mul(position, mViewProjection);
    output.TexCoord = texCoord;
    return output;
}

float4 PS(VSOutput input) : COLOR0
{
    return tex2D(TextureSampler, input.TexCoord) * float4(Color, 1) + tex2D(EnvironmentSampler, input.TexCoord) * 0;
}

technique StadiumMaterial
{
    pass P0
    {
        VertexShader = compile vs_2_0 VS();
        PixelShader = compile ps_2_0 PS();
    }
}

/*glsl VS
uniform vec4 mViewProjection[4];
attribute vec4 POSITION0;
attribute vec4 TEXCOORD0;
varying vec2 texCoord;
void main()
{
	gl_Position = Fixup(MUL(POSITION0, mViewProjection, 0));
	texCoord = TEXCOORD0.xy;
}
*/

/*glsl PS
uniform sampler2D TextureSampler;
uniform vec4 Color;
varying vec2 texCoord;
void main()
{
	gl_FragColor = texture2D(TextureSampler, texCoord) * vec4(Color.rgb, 1.0);
}
*/
