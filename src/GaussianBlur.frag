#version 420 core

// One pass of a separable Gaussian blur along dir.

uniform ivec2 size;
uniform sampler2D textureInput;
uniform float taps[41];     // one side of the kernel, taps[0] is the centre
uniform int tapCount;
uniform vec2 dir;           // step of one texel in texture coordinates
uniform int normalizeResult;

out vec4 fragColor;

void main()
{
    vec2 uv = gl_FragCoord.xy / vec2(size);
    vec4 sum = vec4(0.0);
    for (int i = 1 - tapCount; i < tapCount; ++i)
        sum += taps[abs(i)] * texture(textureInput, uv + float(i) * dir);

    // When blurring normals, make them unit length again.
    vec3 xyz = (normalizeResult != 0) ? normalize(sum.xyz) : sum.xyz;
    fragColor = vec4(xyz, sum.a);
}
