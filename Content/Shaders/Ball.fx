// Placeholder: ball effect. Unlit, GLSL below; parameters as the code uses them.
float4x4 mViewProjection;
float4x4 mView;
float4x4 mWorld;
texture Texture;
sampler TextureSampler = sampler_state { Texture = <Texture>; };

struct VSOutput
{
    float4 Position : POSITION0;
    float2 TexCoord : TEXCOORD0;
};

VSOutput VS(float4 position : POSITION0, float2 texCoord : TEXCOORD0)
{
    VSOutput output;
    output.Position = mul(mul(position, mWorld), mViewProjection);
    output.TexCoord = texCoord;
    return output;
}

float4 PS(VSOutput input) : COLOR0
{
    return tex2D(TextureSampler, input.TexCoord);
}

technique Ball
{
    pass P0
    {
        VertexShader = compile vs_2_0 VS();
        PixelShader = compile ps_2_0 PS();
    }
}

/*glsl VS
uniform vec4 mViewProjection[4];
uniform vec4 mWorld[4];
attribute vec4 POSITION0;
attribute vec4 TEXCOORD0;
varying vec2 texCoord;
void main()
{
	gl_Position = Fixup(MUL(MUL(POSITION0, mWorld, 0), mViewProjection, 0));
	texCoord = TEXCOORD0.xy;
}
*/
/*glsl PS
uniform sampler2D TextureSampler;
varying vec2 texCoord;
void main()
{
	gl_FragColor = texture2D(TextureSampler, texCoord);
}
*/
