#version 420 core

// Normal of the heightfield per texel, in texel units: (-dh/dx, -dh/dy, 1) normalized.

uniform ivec2 size;
uniform sampler2D heightfield;

out vec4 fragColor;

// Height (red channel) of a texel, clamped to the border.
float h(ivec2 c)
{
    return texelFetch(heightfield, clamp(c, ivec2(0), size - 1), 0).r;
}

void main()
{
    ivec2 c = ivec2(gl_FragCoord.xy);
    // Central differences over two texels, hence 2.0 in z.
    vec3 n = vec3(h(c - ivec2(1, 0)) - h(c + ivec2(1, 0)),
                  h(c - ivec2(0, 1)) - h(c + ivec2(0, 1)),
                  2.0);
    fragColor = vec4(normalize(n), 1.0);
}
