using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Numerics;
using Raylib_cs;
using Game.Shared;
using static Raylib_cs.Raylib;
using static Raylib_cs.Rlgl;

namespace Game.Client;

/// <summary>
/// Shared rendering substrate. Flat-shaded world geometry (one shader: flat per-face lighting plus exponential fog,
/// point lamps and wind), the water plane with its own shader, and immediate-mode primitives (triangles, slabs,
/// boxes) with per-face flat lighting.
/// </summary>
public static class Gfx {
    /// <summary>
    /// Must equal the size of the shader's lamps[16] array. Change both together.
    /// </summary>
    public const int MaxLamps = 16;

    public static Shader Shader, WaterShader;
    public static Material Material, WaterMaterial;   // default material with our shader; reused for every mesh draw
    static int _locFog, _locNear, _locFar, _locLight, _locOrigin, _locWind, _locLamps, _locLampCount, _locGlow,
        _locCave;
    public static float Dark;
    static int _wFog, _wNear, _wFar, _wLight, _wOrigin, _wTime, _wEye, _wSun, _wSky, _wDay, _wLamps, _wLampCount, _wGlow;
    static Mesh _water;
    static int _lampCount;
    static float _glow;

    // Point lights (campfires, torches): each lamp is xyz position + w range; the shader brightens world fragments
    // within range with a quadratic falloff and lifts them toward warm firelight.
    const string Lamps = @"
uniform vec4 lamps[16];
uniform int lampCount;
uniform float lampGlow;
vec3 lit(vec3 l, vec3 at, float glow) {
    if (glow <= 0.0 || lampCount <= 0) return l;
    float add = 0.0;
    for (int i = 0; i < lampCount; i++) {
        vec3 d = lamps[i].xyz - at;
        float a = max(0.0, 1.0 - dot(d, d) / (lamps[i].w * lamps[i].w));
        add += a * a;
    }
    return mix(l, max(l, vec3(1.08, 0.84, 0.58)), clamp(add, 0.0, 1.0) * glow * 0.9);
}";

    // World geometry: colours arrive lit per face, u carries Dark and v how far the vertex bends in the wind (0 for
    // anything rigid). origin is where the drawn coordinates' zero lies in the world, so the wind follows the world;
    // lamps are placed in drawn coordinates, as the water places them. The fog runs on view depth between fogNear and
    // fogFar.
    const string DetailVs = @"#version 330
in vec3 vertexPosition;
in vec2 vertexTexCoord;
in vec4 vertexColor;
uniform mat4 mvp;
uniform mat4 matModel;
uniform vec3 origin;
uniform vec2 wind;
out vec4 fragColor;
out vec3 fragWorld;
out float fragDark;
out float fragDepth;
void main() {
    vec3 w = (matModel * vec4(vertexPosition, 1.0)).xyz + origin;
    vec3 p = vertexPosition + vec3(sin(wind.x * 1.7 + w.x * 0.31 + w.z * 0.17), 0.0,
        cos(wind.x * 1.3 + w.z * 0.29 + w.x * 0.13)) * vertexTexCoord.y * wind.y;
    fragColor = vertexColor;
    fragWorld = (matModel * vec4(p, 1.0)).xyz;
    fragDark = vertexTexCoord.x;
    gl_Position = mvp * vec4(p, 1.0);
    fragDepth = gl_Position.w;
}";

    // Dark dims the daylight (1 = none left) and the lamps lift it back. A cave mesh fades to black instead of the
    // fog colour; sight above 0 scales how far the fog reaches.
    const string DetailFs = @"#version 330
in vec4 fragColor;
in vec3 fragWorld;
in float fragDark;
in float fragDepth;
uniform vec4 colDiffuse;
uniform vec3 fogColor;
uniform float fogNear;
uniform float fogFar;
uniform vec3 light;
uniform float caveMesh;
uniform float sight;
out vec4 finalColor;
" + Lamps + @"
void main() {
    vec3 c = fragColor.rgb * colDiffuse.rgb * lit(light * (1.0 - fragDark), fragWorld, lampGlow);
    float k = sight > 0.0 ? sight : 1.0;
    float t = clamp((fragDepth - fogNear * k) / max((fogFar - fogNear) * k, 0.001), 0.0, 1.0);
    float f = (1.0 - exp(-3.0 * t)) / (1.0 - exp(-3.0));
    finalColor = vec4(mix(c, mix(fogColor, vec3(0.0), caveMesh), f), fragColor.a * colDiffuse.a);
}";

    // The water plane: its grid is drawn at origin, two crossing swells tilt the normal, the sky is mirrored more
    // at grazing angles and the sun glints by day. From below (eye under the surface) the normal turns down.
    const string WaterVs = @"#version 330
in vec3 vertexPosition;
uniform mat4 mvp;
uniform vec3 origin;
out vec3 fragWorld;
void main() {
    fragWorld = vertexPosition + origin;
    gl_Position = mvp * vec4(vertexPosition, 1.0);
}";

    const string WaterFs = @"#version 330
in vec3 fragWorld;
uniform vec3 fogColor;
uniform float fogNear;
uniform float fogFar;
uniform vec3 light;
uniform float time;
uniform vec3 eye;
uniform vec3 sun;
uniform vec3 sky;
uniform float day;
out vec4 finalColor;
" + Lamps + @"
void main() {
    vec2 p = fragWorld.xz;
    float d = distance(eye, fragWorld);
    // The swells flatten with distance, where they would shimmer finer than a pixel.
    float a = 1.0 / (1.0 + d * 0.05);
    vec3 n = normalize(vec3(-0.08 * a * cos(p.x * 0.8 + p.y * 0.3 + time * 1.2),
        1.0, -0.07 * a * cos(p.y * 0.7 - p.x * 0.2 - time * 0.9)));
    vec3 v = normalize(eye - fragWorld);
    if (eye.y < fragWorld.y) n = -n;
    float fres = pow(1.0 - max(dot(n, v), 0.0), 3.0);
    vec3 c = mix(vec3(0.04, 0.20, 0.30) * lit(light, fragWorld, lampGlow), sky, 0.2 + 0.6 * fres);
    c += vec3(1.0, 0.95, 0.8) * pow(max(dot(reflect(-sun, n), v), 0.0), 80.0) * day;
    float t = clamp((d - fogNear) / max(fogFar - fogNear, 0.001), 0.0, 1.0);
    float f = (1.0 - exp(-3.0 * t)) / (1.0 - exp(-3.0));
    finalColor = vec4(mix(c, fogColor, f), mix(0.8, 1.0, max(fres, f)));
}";

    static void InitDetail() {
        Shader = LoadShaderFromMemory(DetailVs, DetailFs);
    }

    // The world shader is all InitDetail makes: the shared material draws with it once it compiled (raylib hands
    // back its default shader when it did not).
    static void BindDetail() {
        if (Shader.Id != 0 && Shader.Id != Rlgl.GetShaderIdDefault())
            Material.Shader = Shader;
    }

    static Shader InitWater() => LoadShaderFromMemory(WaterVs, WaterFs);
    public static void Init() {
        InitDetail();
        _locFog = GetShaderLocation(Shader, "fogColor");
        _locNear = GetShaderLocation(Shader, "fogNear");
        _locFar = GetShaderLocation(Shader, "fogFar");
        _locLight = GetShaderLocation(Shader, "light");
        _locOrigin = GetShaderLocation(Shader, "origin");
        _locWind = GetShaderLocation(Shader, "wind");
        _locLamps = GetShaderLocation(Shader, "lamps");
        _locLampCount = GetShaderLocation(Shader, "lampCount");
        _locGlow = GetShaderLocation(Shader, "lampGlow");
        _locCave = GetShaderLocation(Shader, "caveMesh");
        WaterShader = InitWater();
        _wFog = GetShaderLocation(WaterShader, "fogColor");
        _wNear = GetShaderLocation(WaterShader, "fogNear");
        _wFar = GetShaderLocation(WaterShader, "fogFar");
        _wLight = GetShaderLocation(WaterShader, "light");
        _wOrigin = GetShaderLocation(WaterShader, "origin");
        _wTime = GetShaderLocation(WaterShader, "time");
        _wEye = GetShaderLocation(WaterShader, "eye");
        _wSun = GetShaderLocation(WaterShader, "sun");
        _wSky = GetShaderLocation(WaterShader, "sky");
        _wDay = GetShaderLocation(WaterShader, "day");
        _wLamps = GetShaderLocation(WaterShader, "lamps");
        _wLampCount = GetShaderLocation(WaterShader, "lampCount");
        _wGlow = GetShaderLocation(WaterShader, "lampGlow");
        SetClipPlanes(0.2, 1400.0);
        Material = LoadMaterialDefault();
        Material.Shader = Shader;
        WaterMaterial = LoadMaterialDefault();
        WaterMaterial.Shader = WaterShader;
        // 128 x 128 cells of 2m (256m square) with borders reaching out to 460m.
        _water = WaterMesh(64, 2f, 460f);
        SetAtmosphere(new Color(190, 228, 245, 255), 120f, 300f, Vector3.One);
        SetOrigin(Vector3.Zero);
        SetWind(0, 0);
        SetLamps(ReadOnlySpan<Vector4>.Empty, 0f);
    }

    public static void SetAtmosphere(Color fog, float near, float far, Vector3 light) {
        BindDetail();
        // The shaders take colour as 0..1 floats.
        var fc = new Vector3(fog.R / 255f, fog.G / 255f, fog.B / 255f);
        SetShaderValue(Shader, _locFog, fc, ShaderUniformDataType.Vec3);
        SetShaderValue(Shader, _locNear, near, ShaderUniformDataType.Float);
        SetShaderValue(Shader, _locFar, far, ShaderUniformDataType.Float);
        SetShaderValue(WaterShader, _wFog, fc, ShaderUniformDataType.Vec3);
        SetShaderValue(WaterShader, _wNear, near, ShaderUniformDataType.Float);
        SetShaderValue(WaterShader, _wFar, far, ShaderUniformDataType.Float);
        SetShaderValue(WaterShader, _wLight, light, ShaderUniformDataType.Vec3);
        // The water shader's light is set only here. A later SetLight call updates only the world
        // shader.
        SetLight(light);
    }

    public static void SetLight(Vector3 light) {
        SetShaderValue(Shader, _locLight, light, ShaderUniformDataType.Vec3);
    }

    // Location of the "sight" uniform; -2 = not looked up yet.
    static int _locSight = -2;
    /// <summary>Sets the shader's sight value; skipped when it has not changed.</summary>
    static float _sightSet = -1f;
    public static void SetSight(float k) {
        if (_locSight == -2)
            _locSight = GetShaderLocation(Shader, "sight");
        // Only uploads on change. Since _sightSet starts at -1, a first call with -1 uploads
        // nothing.
        if (k == _sightSet)
            return;
        _sightSet = k;
        SetShaderValue(Shader, _locSight, k, ShaderUniformDataType.Float);
    }

    public static void SetOrigin(Vector3 origin) {
        SetShaderValue(Shader, _locOrigin, origin, ShaderUniformDataType.Vec3);
    }

    public static void SetCaveMesh(bool on) {
        SetShaderValue(Shader, _locCave, on ? 1f : 0f, ShaderUniformDataType.Float);
    }

    public static void SetWind(float time, float strength) {
        SetShaderValue(Shader, _locWind, new Vector2(time, strength), ShaderUniformDataType.Vec2);
    }

    static readonly float[] LampData = new float[4 * MaxLamps];

    public static void SetLamps(ReadOnlySpan<Vector4> lamps, float glow) {
        // Lamps past MaxLamps are dropped. Entries past the count keep old values but are never
        // read, because the shader loops only to lampCount.
        _lampCount = Math.Min(lamps.Length, MaxLamps);
        _glow = glow;
        for (int i = 0; i < _lampCount; i++) {
            LampData[i * 4] = lamps[i].X;
            LampData[i * 4 + 1] = lamps[i].Y;
            LampData[i * 4 + 2] = lamps[i].Z;
            LampData[i * 4 + 3] = lamps[i].W;
        }

        SetShaderValue(Shader, _locLampCount, _lampCount, ShaderUniformDataType.Int);
        SetShaderValue(Shader, _locGlow, glow, ShaderUniformDataType.Float);
        SetShaderValue(WaterShader, _wLampCount, _lampCount, ShaderUniformDataType.Int);
        SetShaderValue(WaterShader, _wGlow, glow, ShaderUniformDataType.Float);
        // A count of zero makes the shader's lit() return early, so the array upload is skipped.
        if (_lampCount == 0)
            return;
        SetShaderValueV(Shader, _locLamps, LampData, ShaderUniformDataType.Vec4, _lampCount);
        SetShaderValueV(WaterShader, _wLamps, LampData, ShaderUniformDataType.Vec4, _lampCount);
    }

    /// <summary>The water plane, placed at the given level under the eye and snapped to 4m steps, drawn with the
    /// water shader at the given time, sun direction, sky colour and daylight.</summary>
    public static void DrawWater(Vector3 eye, float level, float time, Vector3 sunDir, Raylib_cs.Color sky, float day) {
        // Flush queued immediate-mode vertices first, so they are drawn before the water uniforms
        // and culling state change.
        Rlgl.DrawRenderBatchActive();
        // Snapping to 4m, a multiple of the 2m cell, keeps grid vertices on the same world
        // positions as the eye moves. For example, eye.X = -5.3 gives floor(-1.325) * 4 = -8.
        var o = new Vector3(MathF.Floor(eye.X / 4f) * 4f, level, MathF.Floor(eye.Z / 4f) * 4f);
        SetShaderValue(WaterShader, _wOrigin, o, ShaderUniformDataType.Vec3);
        SetShaderValue(WaterShader, _wEye, eye, ShaderUniformDataType.Vec3);
        SetShaderValue(WaterShader, _wTime, time, ShaderUniformDataType.Float);
        SetShaderValue(WaterShader, _wSun, sunDir, ShaderUniformDataType.Vec3);
        SetShaderValue(WaterShader, _wSky, new Vector3(sky.R / 255f, sky.G / 255f, sky.B / 255f), ShaderUniformDataType.Vec3);
        SetShaderValue(WaterShader, _wDay, day, ShaderUniformDataType.Float);
        bool under = eye.Y < level;
        if (under)
            Rlgl.DisableBackfaceCulling();  // from inside, the plane's outward side faces down
        // System.Numerics keeps the translation in the bottom row; the transpose moves it to where
        // raylib's column-major matrix reads it.
        DrawMesh(_water, WaterMaterial, Matrix4x4.Transpose(Matrix4x4.CreateTranslation(o)));
        // Flush the batch before culling is turned back on, so every later draw runs with culling
        // enabled again.
        if (under) {
            Rlgl.DrawRenderBatchActive();
            Rlgl.EnableBackfaceCulling();
        }
    }

    /// <summary>Flat grid in the X-Z plane plus four border quads reaching out to <paramref name="reach"/>.</summary>
    static unsafe Mesh WaterMesh(int half, float cell, float reach) {
        // (2*half)^2 = 4*half^2 cells at 18 floats each, plus room for the four 18-float border
        // quads. For half = 64 that is 1,179,648 floats.
        var v = new List<float>(half * half * 4 * 18 + 200);
        // Two triangles per cell, wound (x0,z0),(x0,z1),(x1,z0) so that the face normal points +Y.
        // From below, the back side is seen.
        void Quad(float x0, float z0, float x1, float z1) {
            v.Add(x0);
            v.Add(0);
            v.Add(z0);
            v.Add(x0);
            v.Add(0);
            v.Add(z1);
            v.Add(x1);
            v.Add(0);
            v.Add(z0);
            v.Add(x1);
            v.Add(0);
            v.Add(z0);
            v.Add(x0);
            v.Add(0);
            v.Add(z1);
            v.Add(x1);
            v.Add(0);
            v.Add(z1);
        }

        for (int z = -half; z < half; z++)
            for (int x = -half; x < half; x++)
                Quad(x * cell, z * cell, (x + 1) * cell, (z + 1) * cell);
        // With half = 64 and cell = 2 the grid spans -128..128, so h = 127 and the border quads
        // overlap the grid by 1m, which leaves no seam. The top and bottom strips span the full
        // width, and the side strips fill only between them.
        float h = half * cell - 1f;  // band on/past the grid edge
        Quad(-reach, -reach, reach, -h);
        Quad(-reach, h, reach, reach);
        Quad(-reach, -h, -h, h);
        Quad(h, -h, reach, h);
        var mesh = new Mesh();
        // Non-indexed: 3 floats per vertex and 9 per triangle.
        mesh.VertexCount = v.Count / 3;
        mesh.TriangleCount = v.Count / 9;
        // 4 bytes per float. The buffer comes from raylib's allocator because the mesh keeps it.
        mesh.Vertices = (float*)MemAlloc((uint)(v.Count * 4));
        Marshal.Copy(v.ToArray(), 0, (nint)mesh.Vertices, v.Count);
        UploadMesh(ref mesh, false);
        return mesh;
    }

    public static readonly Vector3 Sun = Vector3.Normalize(new Vector3(0.45f, 0.8f, 0.35f));

    /// <summary>Flat light factor for a face normal: ambient plus sun term plus a little sky from above.</summary>
    public static float Shade(Vector3 n)
        => MathF.Min(1.08f, 0.6f + 0.42f * MathF.Max(0f, Vector3.Dot(n, Sun)) + 0.05f * n.Y);

    /// <summary>
    /// 0xRRGGBB, e.g. 0x336699 gives R 0x33, G 0x66, B 0x99. The casts keep only the low byte of
    /// each shift.
    /// </summary>
    public static Raylib_cs.Color Hex(uint rgb, byte a = 255)
        => new Raylib_cs.Color((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb, a);

    /// <summary>
    /// The clamp makes brightening with k &gt; 1 saturate at 255. Alpha is kept.
    /// </summary>
    public static Raylib_cs.Color Mul(Raylib_cs.Color c, float k)
        => new Raylib_cs.Color((byte)Math.Clamp(c.R * k, 0f, 255f), (byte)Math.Clamp(c.G * k, 0f, 255f),
            (byte)Math.Clamp(c.B * k, 0f, 255f), c.A);

    /// <summary>
    /// t = 0 gives a, t = 1 gives b. Fractions truncate toward zero in the byte cast.
    /// </summary>
    public static Raylib_cs.Color Mix(Raylib_cs.Color a, Raylib_cs.Color b, float t)
        => new Raylib_cs.Color((byte)(a.R + (b.R - a.R) * t), (byte)(a.G + (b.G - a.G) * t),
            (byte)(a.B + (b.B - a.B) * t), (byte)(a.A + (b.A - a.A) * t));

    /// <summary>Box of the given size centred on the origin of <paramref name="m"/>, with per-face flat lighting.</summary>
    public static void Box(in Matrix4x4 m, Vector3 size, Raylib_cs.Color c, bool lit = true) {
        var h = size * 0.5f;
        Rlgl.Begin(DrawMode.Triangles);
        // Dark is passed in the u coordinate of every vertex in this batch.
        Rlgl.TexCoord2f(Dark, 0f);
        for (int f = 0; f < 6; f++) {
            var n = FaceN[f];
            var du = FaceU[f] * h;
            var dv = FaceV[f] * h;
            var p = n * h;
            var c1 = Vector3.Transform(p - du - dv, m);
            var c2 = Vector3.Transform(p + du - dv, m);
            var c3 = Vector3.Transform(p + du + dv, m);
            var c4 = Vector3.Transform(p - du + dv, m);
            // The face normal is rotated by m, so the lighting follows the box's orientation.
            var lc = lit ? Mul(c, Shade(Vector3.Normalize(Vector3.TransformNormal(n, m)))) : c;
            Rlgl.Color4ub(lc.R, lc.G, lc.B, lc.A);
            Rlgl.Vertex3f(c1.X, c1.Y, c1.Z);
            Rlgl.Vertex3f(c2.X, c2.Y, c2.Z);
            Rlgl.Vertex3f(c3.X, c3.Y, c3.Z);
            Rlgl.Vertex3f(c1.X, c1.Y, c1.Z);
            Rlgl.Vertex3f(c3.X, c3.Y, c3.Z);
            Rlgl.Vertex3f(c4.X, c4.Y, c4.Z);
        }

        Rlgl.End();
    }

    /// <summary>
    /// U x V = N for every face, so corners c1..c3 wind counter-clockwise seen from outside and
    /// every face's front points outward.
    /// </summary>
    static readonly Vector3[] FaceN = {
        Vector3.UnitX, -Vector3.UnitX, Vector3.UnitY, -Vector3.UnitY,
        Vector3.UnitZ, -Vector3.UnitZ
    }, FaceU = {
        Vector3.UnitY, Vector3.UnitZ, Vector3.UnitZ, Vector3.UnitX,
        Vector3.UnitX, Vector3.UnitY
    }, FaceV = {
        Vector3.UnitZ, Vector3.UnitY, Vector3.UnitX, Vector3.UnitZ,
        Vector3.UnitY, Vector3.UnitX
    };

    /// <summary>One flat-lit triangle, rewound so its face normal points along <paramref name="outward"/>;
    /// degenerate triangles are skipped.</summary>
    public static void Tri(Vector3 a, Vector3 b, Vector3 c, Vector3 outward, Raylib_cs.Color col, bool lit = true) {
        var n = Vector3.Cross(b - a, c - a);
        // Swapping b and c reverses the winding and flips the normal to match outward.
        if (Vector3.Dot(n, outward) < 0) {
            var t = c;
            c = b;
            b = t;
            n = -n;
        }

        // The test runs on the unnormalized cross product, so it applies in both winding orders.
        if (n.LengthSquared() < 1e-10f)
            return;  // collinear edges would bake NaN normals
        var lc = lit ? Mul(col, Shade(Vector3.Normalize(n))) : col;
        Rlgl.Begin(DrawMode.Triangles);
        Rlgl.TexCoord2f(Dark, 0f);
        Rlgl.Color4ub(lc.R, lc.G, lc.B, lc.A);
        Rlgl.Vertex3f(a.X, a.Y, a.Z);
        Rlgl.Vertex3f(b.X, b.Y, b.Z);
        Rlgl.Vertex3f(c.X, c.Y, c.Z);
        Rlgl.End();
    }

    /// <summary>Closed triangular slab hanging down from the given triangle: top and bottom faces plus an
    /// outward-facing wall on each edge.</summary>
    public static void Prism(Vector3 a, Vector3 b, Vector3 c, float thick, Raylib_cs.Color col, bool lit = true) {
        var down = new Vector3(0, -thick, 0);
        var m = (a + b + c) / 3f;
        void Side(Vector3 p, Vector3 q) {
            // The outward hint runs from the centroid to the edge midpoint, flattened to
            // horizontal so the walls face sideways.
            var o = (p + q) / 2f - m;
            o.Y = 0;
            Tri(p, q, q + down, o, col, lit);
            Tri(p, q + down, p + down, o, col, lit);
        }

        Tri(a, b, c, Vector3.UnitY, col, lit);
        Tri(a + down, b + down, c + down, -Vector3.UnitY, col, lit);
        Side(a, b);
        Side(b, c);
        Side(c, a);
    }

    /// <summary>Axis-aligned solid from two opposite corners with per-FACE flat lighting.</summary>
    public static void BoxAA(Vector3 min, Vector3 max, Raylib_cs.Color c, bool lit = true) {
        var mid = (min + max) * 0.5f;
        var h = (max - min) * 0.5f;
        Rlgl.Begin(DrawMode.Triangles);
        Rlgl.TexCoord2f(Dark, 0f);
        for (int f = 0; f < 6; f++) {
            var n = FaceN[f];
            var du = FaceU[f] * h;
            var dv = FaceV[f] * h;  // per-axis half extents
            var p = mid + n * h;
            var c1 = p - du - dv;
            var c2 = p + du - dv;
            var c3 = p + du + dv;
            var c4 = p - du + dv;
            // An axis-aligned face's normal needs no transform.
            var lc = lit ? Mul(c, Shade(n)) : c;
            Rlgl.Color4ub(lc.R, lc.G, lc.B, lc.A);
            Rlgl.Vertex3f(c1.X, c1.Y, c1.Z);
            Rlgl.Vertex3f(c2.X, c2.Y, c2.Z);
            Rlgl.Vertex3f(c3.X, c3.Y, c3.Z);
            Rlgl.Vertex3f(c1.X, c1.Y, c1.Z);
            Rlgl.Vertex3f(c3.X, c3.Y, c3.Z);
            Rlgl.Vertex3f(c4.X, c4.Y, c4.Z);
        }

        Rlgl.End();
    }
}
