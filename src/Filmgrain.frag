#version 420 core

// Desaturation, film grain and brightness.

uniform ivec2 size;
uniform sampler2D tex;
uniform sampler2D grainTex;
uniform int time;           // milliseconds
uniform float grainScale;
uniform float saturation;   // 0 grey, 1 full colour
uniform float brightness;

out vec4 fragColor;

void main()
{
    vec2 uv = gl_FragCoord.xy / vec2(size);
    vec3 col = texture(tex, uv).rgb;

    float grey = dot(col, vec3(0.299, 0.587, 0.114));
    col = mix(vec3(grey), col, saturation);

    // Grain texture tiled at one texel per pixel; it jumps to a new quasi-random offset
    // every 40 ms.
    float frame = float(time / 40);
    vec2 jump = fract(frame * vec2(0.7548777, 0.5698403));
    vec2 grainUv = gl_FragCoord.xy / vec2(textureSize(grainTex, 0)) + jump;
    col += (texture(grainTex, grainUv).r - 0.5) * grainScale;

    fragColor = vec4(col * brightness, 1.0);
}
