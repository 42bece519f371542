// Keeps what is brighter than the threshold, rescaled to 0..1; runs after SpriteBatch's vertex shader.
uniform sampler2D ps_s0;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    vec3 c = texture2D(ps_s0, vTexCoord0.xy).rgb;
    gl_FragColor = vec4(clamp((c - 0.5) / 0.5, 0.0, 1.0), 1.0) * vFrontColor;
}
