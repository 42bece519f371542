// Particle quad corner. U: 0-3 Pview, 4-7 Pprojection, 8 (PcurrentTime, PstartTime, PmiddleTime, PendTime),
// 9/10/11 start/middle/end (scale, alpha, rotation), 12 PRandomExtra (scale, alpha, rotation), 13-15 colours.
uniform vec4 vs_uniforms_vec4[16];
uniform vec4 posFixup;
#define U vs_uniforms_vec4
attribute vec4 vs_v0; // corner position
attribute vec4 vs_v1; // velocity, world units per second
attribute vec4 vs_v2; // centre xy
attribute vec4 vs_v3; // texture coordinate
attribute vec4 vs_v4; // colour
attribute vec4 vs_v5; // time created, ms
attribute vec4 vs_v6; // random
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    float age = U[8].x - vs_v5.x;
    float t = max(age, 0.0);
    float toMiddle = U[8].y > 0.0 ? clamp(t / U[8].y, 0.0, 1.0) : 1.0;
    float toEnd = t < U[8].y + U[8].z ? 0.0 : (U[8].w > 0.0 ? clamp((t - U[8].y - U[8].z) / U[8].w, 0.0, 1.0) : 1.0);
    vec4 v = mix(mix(U[9], U[10], toMiddle), U[11], toEnd) + vs_v6.x * U[12];
    vec3 colour = mix(mix(U[13].xyz, U[14].xyz, toMiddle), U[15].xyz, toEnd) * vs_v4.xyz;

    vec2 corner = (vs_v0.xy - vs_v2.xy) * v.x;
    float c = cos(v.z);
    float s = sin(v.z);
    vec4 world = vec4(vs_v2.xy + vec2(corner.x * c - corner.y * s, corner.x * s + corner.y * c), vs_v0.z, 1.0);
    world.xyz += vs_v1.xyz * (t / 1000.0);
    vec4 view = vec4(dot(world, U[0]), dot(world, U[1]), dot(world, U[2]), dot(world, U[3]));
    gl_Position = vec4(dot(view, U[4]), dot(view, U[5]), dot(view, U[6]), dot(view, U[7]));

    vFrontColor = vec4(colour, age < 0.0 ? 0.0 : clamp(v.y, 0.0, 1.0));
    vTexCoord0 = vs_v3;
    gl_Position.y = gl_Position.y * posFixup.y;
    gl_Position.xy += posFixup.zw * gl_Position.ww;
    gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
}
