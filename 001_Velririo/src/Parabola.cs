/*
 * Models an arc with the unit parabola 4r(1-r), which is 0 at r=0 and r=1 and peaks at 1 when
 * r=0.5. The Vector3 overloads blend linearly between two points and add that curve scaled by a
 * height.
 */
using UnityEngine;

internal static class Parabola {
    public static float Sample(float p_r) {
        return 4 * p_r * (-1 * p_r + 1);
    }

    public static Vector2 Inverse(float p_h) {
        // This solves 4r(1-r)=h for its two roots, smaller first; for h=0.75 it gives 0.25 and
        // 0.75.
        float r1 = (1 - Mathf.Sqrt(1 - p_h)) * 0.5f;
        float r2 = (1 - r1);
        return new Vector2(Mathf.Min(r1, r2), Mathf.Max(r1, r2));
    }

    public static float Derive(float p_r) {
        return 4 - 8*p_r;
    }
    
    public static Vector3 Sample(Vector3 p_ini, Vector3 p_end, float p_height, float p_r) {
        // Only values above 1 are clamped, so r below 0 extrapolates.
        p_r = Mathf.Min(1, p_r);

        return new Vector3(p_ini.x   + (p_end.x - p_ini.x)  *p_r, 
                           p_ini.y   + (p_end.y - p_ini.y)  *p_r + Sample(p_r)*p_height, 
                           p_ini.z   + (p_end.z - p_ini.z)  *p_r);
    }
    
    public static Vector3 Derive(Vector3 p_ini, Vector3 p_end, float p_height, float p_r) {
        // x and z are the straight-line rate, dir; y is the arc's slope times p_height, which is
        // zero at r=0.5.
        float d = Derive(p_r);
        Vector3 dir = p_end - p_ini;
        return new Vector3(dir.x,
                           d*p_height,
                           dir.z);
    }
}
