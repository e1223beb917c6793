// Placeholder: ball shadow effect, the ball's shape flattened onto the floor (Y = 0). Unlit, GLSL below; parameters as
// the code uses them.
float4x4 mViewProjection;
float4x4 mView;
float4x4 mWorld;

float4 VS(float4 position : POSITION0) : POSITION0
{
    float4 world = mul(position, mWorld);
    world.y = 0.02;
    return mul(world, mViewProjection);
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

/*glsl VS
uniform vec4 mViewProjection[4];
uniform vec4 mWorld[4];
attribute vec4 POSITION0;
void main()
{
	vec4 p = MUL(POSITION0, mWorld, 0);
	p.y = 0.02;
	gl_Position = Fixup(MUL(p, mViewProjection, 0));
}
*/

/*glsl PS
void main()
{
	gl_FragColor = vec4(0.0, 0.0, 0.0, 0.5);
}
*/
