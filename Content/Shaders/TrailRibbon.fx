// Placeholder: ball trail ribbon (VertexPositionColor triangle strip, world space). The code selects the technique
// "RibbonShader" by name. Unlit, GLSL below; parameters as the code uses them.
float4x4 mViewProjection;
float4x4 mView;
texture Texture;
sampler TextureSampler = sampler_state { Texture = <Texture>; };

struct VSOutput
{
    float4 Position : POSITION0;
    float4 Color : COLOR0;
};

VSOutput VS(float4 position : POSITION0, float4 color : COLOR0)
{
    VSOutput output;
    output.Position = mul(position, mViewProjection);
    output.Color = color;
    return output;
}

float4 PS(VSOutput input) : COLOR0
{
    return tex2D(TextureSampler, input.Color.xy) * input.Color.a;
}

technique RibbonShader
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
attribute vec4 COLOR0;
varying vec4 color;
void main()
{
	gl_Position = Fixup(MUL(POSITION0, mViewProjection, 0));
	color = COLOR0;
}
*/

/*glsl PS
uniform sampler2D TextureSampler;
varying vec4 color;
void main()
{
	gl_FragColor = texture2D(TextureSampler, color.xy) * color.a;
}
*/
