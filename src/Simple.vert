#version 420 core

// Full-screen pass: the quad's corners are already in NDC (-1..1).
layout(location = 0) in vec2 vertex;

void main()
{
    gl_Position = vec4(vertex, 0.0, 1.0);
}
