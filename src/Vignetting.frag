#version 420 core

// Darkens toward the edges; the larger hScale, the smaller the bright middle.

uniform ivec2 size;
uniform sampler2D tex;
uniform float hScale;

out vec4 fragColor;

void main()
{
    vec2 uv = gl_FragCoord.xy / vec2(size);
    // -1..1 across the width, same scale vertically so the falloff is round.
    vec2 p = uv * 2.0 - 1.0;
    p.y *= float(size.y) / float(size.x);

    float factor = clamp(1.0 - 0.3 * hScale * dot(p, p), 0.0, 1.0);
    fragColor = vec4(texture(tex, uv).rgb * factor, 1.0);
}
