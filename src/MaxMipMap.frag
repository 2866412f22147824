#version 420 core

// One level of the max-mipmap: each output texel is the maximum of the 2x2 source texels
// starting at c * size (size (1,1) reads the 513x513 heightfield's cell corners, size (2,2)
// halves the previous level).

uniform ivec2 size;
uniform int level;
uniform sampler2D heightfield;

out vec4 fragColor;

void main()
{
    ivec2 c = ivec2(gl_FragCoord.xy) * size;
    ivec2 last = textureSize(heightfield, level) - 1;

    float m = texelFetch(heightfield, min(c, last), level).r;
    m = max(m, texelFetch(heightfield, min(c + ivec2(1, 0), last), level).r);
    m = max(m, texelFetch(heightfield, min(c + ivec2(0, 1), last), level).r);
    m = max(m, texelFetch(heightfield, min(c + ivec2(1, 1), last), level).r);

    fragColor = vec4(m, m, m, 1.0);
}
