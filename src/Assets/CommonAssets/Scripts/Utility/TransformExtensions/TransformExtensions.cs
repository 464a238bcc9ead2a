/*
 * Sets or offsets single components of a Transform's local or world position, its scale, or its
 * rotation. Each one-axis setter reads the whole Vector3, changes one field and writes it back,
 * because Transform properties return struct copies whose fields cannot be assigned in place. The
 * Add methods go through the matching setter so the other axes are kept.
 */
using UnityEngine;

// Transform の位置・スケール・回転の一部だけを設定、または加算する
public static class TransformExtensions
{
    public static void SetLocalPosition(this Transform t, float x, float y, float z)
    {
        t.localPosition = new Vector3(x, y, z);
    }

    public static void SetLocalPositionX(this Transform t, float x)
    {
        // Writing t.localPosition.x directly would not compile, since the getter returns a copy.
        Vector3 v = t.localPosition;
        v.x = x;
        t.localPosition = v;
    }

    public static void SetLocalPositionY(this Transform t, float y)
    {
        Vector3 v = t.localPosition;
        v.y = y;
        t.localPosition = v;
    }

    public static void AddLocalPositionX(this Transform t, float x)
    {
        // For example, localPosition (1, 2, 3) with x 5 becomes (6, 2, 3).
        t.SetLocalPositionX(t.localPosition.x + x);
    }

    public static void AddLocalPositionY(this Transform t, float y)
    {
        t.SetLocalPositionY(t.localPosition.y + y);
    }

    public static void SetPosition(this Transform t, float x, float y, float z)
    {
        t.position = new Vector3(x, y, z);
    }

    public static void SetPositionX(this Transform t, float x)
    {
        Vector3 v = t.position;
        v.x = x;
        t.position = v;
    }

    public static void SetPositionY(this Transform t, float y)
    {
        Vector3 v = t.position;
        v.y = y;
        t.position = v;
    }

    public static void AddPositionY(this Transform t, float y)
    {
        // Works in world space, so a parent's scale and rotation affect how far the object moves
        // locally.
        t.SetPositionY(t.position.y + y);
    }

    public static void SetLocalScale(this Transform t, float x, float y, float z)
    {
        t.localScale = new Vector3(x, y, z);
    }

    public static void SetLocalScaleX(this Transform t, float x)
    {
        Vector3 v = t.localScale;
        v.x = x;
        t.localScale = v;
    }

    public static void SetLocalEulerAngles(this Transform t, float x, float y, float z)
    {
        t.localEulerAngles = new Vector3(x, y, z);
    }

    public static void SetLocalEulerAnglesZ(this Transform t, float z)
    {
        // Euler angles read back from the rotation can be equivalent values rather than the ones
        // last set, so X and Y may change form even though the rotation does not.
        Vector3 v = t.localEulerAngles;
        v.z = z;
        t.localEulerAngles = v;
    }

    public static void SetEulerAnglesZ(this Transform t, float z)
    {
        // This one uses world rotation, unlike SetLocalEulerAnglesZ, so a rotated parent changes
        // the resulting local angles.
        Vector3 v = t.eulerAngles;
        v.z = z;
        t.eulerAngles = v;
    }
}
