#version 420 core

// Box around the camera; its vertex positions are the cube map directions.

uniform mat4 MVPMatrix;

layout(location = 0) in vec4 vertex;

out vec3 direction;

void main()
{
    direction = vertex.xyz;
    gl_Position = MVPMatrix * vertex;
}
