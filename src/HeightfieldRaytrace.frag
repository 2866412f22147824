#version 420 core

// Casts a ray through the heightfield inside the unit box, skipping empty space with the
// max-mipmap. "Texel space": x, y in max-mipmap texels (0..mipMapSize.xy), z in box units (0..1).

uniform mat4 ModelMatrix;
uniform mat4 ModelMatrixIT;
uniform vec3 eyePosMs;            // eye in texel space
uniform sampler2D heightfield;
uniform sampler2D maxMipMap;
uniform sampler2D textureNormals;
uniform ivec3 mipMapSize;         // size of level 0, and the level to start from
uniform samplerCube skybox;
uniform int minLevelD;            // >= 0: show the cells of that level as blocks
uniform int visBorders;
uniform float zScale;
uniform float heightfieldOffset;
uniform float heightfieldScale;
uniform float reflectionBlurryness;
uniform vec3 reflectionCol;
uniform vec3 ambientCol;
uniform float shininess;
uniform vec3 colorBase;
uniform float colorFromHeight;
uniform int lightCount;
uniform vec3 lightPos[2];
uniform vec3 lightDiffuseCol[2];
uniform vec3 lightSpecularCol[2];

in vec3 posMs;

out vec4 fragColor;

vec3 o;      // ray origin in texel space; the ray's points are o + t * d
vec3 d;
vec2 nudge;  // tiny step along the ray, so a point on a cell border falls into the cell ahead

// Texture coordinates of a texel-space point in the 513x513 heightfield (sample i sits at x = i).
vec2 heightfieldUv(vec2 xy)
{
    return (xy + 0.5) / vec2(mipMapSize.xy + 1);
}

// Raw height, filtered bilinearly.
float rawHeight(vec2 xy)
{
    return textureLod(heightfield, heightfieldUv(xy), 0.0).r;
}

// How far the ray at t is above the surface (negative below it).
float aboveSurface(float t)
{
    vec3 p = o + t * d;
    return p.z - (heightfieldOffset + heightfieldScale * rawHeight(p.xy));
}

// Max-mipmap cell of a level that contains the point p.
ivec2 cellAt(vec3 p, int level)
{
    ivec2 n = max(mipMapSize.xy >> level, ivec2(1));
    return clamp(ivec2(floor((p.xy + nudge) / exp2(float(level)))), ivec2(0), n - 1);
}

// First t in (t0, t1] where the ray (above the surface at t0) is below the surface; -1 if none.
float intersectRelief(float t0, float t1)
{
    float lo = t0;
    for (int k = 1; k <= 8; ++k)
    {
        float hi = mix(t0, t1, float(k) / 8.0);
        if (aboveSurface(hi) <= 0.0)
        {
            // Refine the crossing between lo (above) and hi (below).
            for (int j = 0; j < 6; ++j)
            {
                float mid = 0.5 * (lo + hi);
                if (aboveSurface(mid) > 0.0)
                    lo = mid;
                else
                    hi = mid;
            }
            return hi;
        }
        lo = hi;
    }
    return -1.0;
}

void main()
{
    // Ray from the eye through this fragment's point on a back face of the box.
    o = eyePosMs;
    d = vec3(posMs.xy * vec2(mipMapSize.xy), posMs.z) - o;
    nudge = (step(0.0, d.xy) * 2.0 - 1.0) * 1e-3;
    // 1 / d, kept finite for rays parallel to an axis (zero counts as positive, as in step()).
    vec3 invD = (step(0.0, d) * 2.0 - 1.0) / max(abs(d), vec3(1e-6));

    // Clip the ray to the box [0,W] x [0,H] x [0,1] (slab test).
    vec3 tA = -o * invD;
    vec3 tB = (vec3(vec2(mipMapSize.xy), 1.0) - o) * invD;
    vec3 tNear = min(tA, tB);
    vec3 tFar = max(tA, tB);
    float tEnter = max(max(tNear.x, tNear.y), max(tNear.z, 0.0));
    float tExit = min(min(tFar.x, tFar.y), tFar.z);
    if (tEnter >= tExit)
        discard;

    // Axis of the last face or border the ray went through (0 x, 1 y, 2 z); here the box face.
    int axis = (tNear.x > tNear.y) ? ((tNear.x > tNear.z) ? 0 : 2) : ((tNear.y > tNear.z) ? 1 : 2);

    // Restart the ray at the entry point, for precision.
    o += tEnter * d;
    tExit -= tEnter;

    int topLevel = mipMapSize.z;
    bool blocks = minLevelD >= 0;
    int stopLevel = clamp(minLevelD, 0, topLevel);
    int level = topLevel;
    float t = 0.0;
    bool hit = false;
    bool wall = false;   // relief hit on a box face (the ray came in below the surface)
    float h = 0.0;       // raw height at the hit

    for (int i = 0; i < 1000 && t < tExit; ++i)
    {
        vec3 p = o + t * d;
        ivec2 cell = cellAt(p, level);
        // Where the ray leaves the cell in x or y, and the top of the cell's block.
        vec2 tSide = ((vec2(cell) + step(0.0, d.xy)) * exp2(float(level)) - o.xy) * invD.xy;
        float tCellExit = min(min(tSide.x, tSide.y), tExit);
        float hMax = texelFetch(maxMipMap, cell, level).r;
        float zTop = heightfieldOffset + heightfieldScale * hMax;

        if (min(p.z, o.z + tCellExit * d.z) < zTop)
        {
            // The ray gets below the block top in this cell: first move it down onto the top.
            if (p.z >= zTop)
            {
                t = clamp((zTop - o.z) / d.z, t, tCellExit);
                axis = 2;
            }
            if (level > stopLevel)
            {
                level--;   // look at the finer cells
                continue;
            }
            if (blocks)
            {
                hit = true;   // on the block's top or side
                h = hMax;
                break;
            }
            // Relief: already below the surface means the ray came in through a box face.
            float above = aboveSurface(t);
            if (above <= 0.0)
            {
                hit = true;
                wall = above < -1e-4;
                break;
            }
            float tHit = intersectRelief(t, tCellExit);
            if (tHit >= 0.0)
            {
                hit = true;
                t = tHit;
                break;
            }
        }

        // No cell ahead (it would lie outside the box): the ray leaves the box.
        if (tCellExit <= t)
            break;
        // On to the next cell; go up a level when the ray leaves the parent cell.
        t = tCellExit;
        axis = (tSide.x < tSide.y) ? 0 : 1;
        if (level < topLevel && cellAt(o + t * d, level + 1) != cell / 2)
            level++;
    }

    if (!hit)
        discard;   // the skybox behind stays visible

    vec3 p = o + t * d;

    // Model-space normal: the face that was hit for blocks and box walls, else the normal map.
    vec3 nm = vec3(0.0);
    if (blocks || wall)
    {
        nm[axis] = (d[axis] > 0.0) ? -1.0 : 1.0;
    }
    else
    {
        vec3 n = textureLod(textureNormals, heightfieldUv(p.xy), 0.0).xyz;
        // zScale relates the texel units of the normal map to the height units.
        nm = normalize(vec3(n.xy * heightfieldScale * zScale, n.z));
    }
    if (!blocks)
        h = rawHeight(p.xy);

    vec2 size = vec2(mipMapSize.xy);
    vec3 worldPos = (ModelMatrix * vec4(p.xy / size, p.z, 1.0)).xyz;
    vec3 worldEye = (ModelMatrix * vec4(eyePosMs.xy / size, eyePosMs.z, 1.0)).xyz;
    vec3 N = normalize((ModelMatrixIT * vec4(nm, 0.0)).xyz);
    vec3 V = normalize(worldEye - worldPos);
    if (dot(N, V) < 0.0)
        N = reflect(N, V);   // mirror a normal facing away onto the viewer's side

    // Ambient, diffuse and specular per light, plus the (blurred) reflected skybox.
    vec3 base = colorBase + colorFromHeight * h;
    vec3 colour = base * ambientCol;
    for (int i = 0; i < min(lightCount, 2); ++i)
    {
        vec3 L = normalize(lightPos[i] - worldPos);
        float diffuse = dot(N, L);
        if (diffuse > 0.0)
        {
            float specular = pow(max(dot(reflect(-L, N), V), 0.0), shininess);
            colour += base * lightDiffuseCol[i] * diffuse + lightSpecularCol[i] * specular;
        }
    }
    colour += reflectionCol * texture(skybox, reflect(-V, N), reflectionBlurryness).rgb;

    // Block view: dark lines along the cell borders (on a side face only along the face).
    if (visBorders != 0)
    {
        vec2 f = fract(p.xy / exp2(float(stopLevel)));
        bvec2 border = lessThan(min(f, 1.0 - f), vec2(0.05));
        if ((border.x && axis != 0) || (border.y && axis != 1))
            colour *= 0.1;
    }

    fragColor = vec4(colour, 1.0);
}
