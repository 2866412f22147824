#version 420 core

// Draws the box's faces; the fragment shader casts a ray through each fragment.

uniform mat4 MVPMatrix;

layout(location = 0) in vec4 vertex;

out vec3 posMs;   // model-space position on the unit box

void main()
{
    posMs = vertex.xyz;
    gl_Position = MVPMatrix * vertex;
}
