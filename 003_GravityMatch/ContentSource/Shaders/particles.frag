// Particle texel tinted by the colour and alpha the vertex shader worked out.
uniform sampler2D ps_s0;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    gl_FragColor = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;
}
