// Gaussian blur along one axis. U: 0-14 SampleWeights (x), 15-29 SampleOffsets (xy), 30 Vertical (x).
uniform vec4 ps_uniforms_vec4[31];
uniform sampler2D ps_s0;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    vec2 axis = ps_uniforms_vec4[30].x != 0.0 ? vec2(0.0, 1.0) : vec2(1.0, 0.0);
    vec4 sum = vec4(0.0);
    for (int i = 0; i < 15; i++)
    {
        sum += texture2D(ps_s0, vTexCoord0.xy + ps_uniforms_vec4[15 + i].xy * axis) * ps_uniforms_vec4[i].x;
    }
    gl_FragColor = sum * vFrontColor;
}
