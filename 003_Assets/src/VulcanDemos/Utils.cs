/*
 * Quaternion helpers for rotational motion: converting between angular velocity and the
 * quaternion's time derivative, one Euler integration step, and the component-wise damped
 * smoothing that FollowTargetBasic uses.
 */
using UnityEngine;

public static class QuaternionUtil
{
    /// <summary>
    /// Uses dq/dt = 0.5 * w * q, with the angular velocity w treated as a pure quaternion;
    /// DerivToAngVel reverses this as 2 * dq/dt * q^-1 and keeps the vector part.
    /// </summary>
    public static Quaternion AngVelToDeriv (Quaternion Current, Vector3 AngVel)
    {
        var spin = new Quaternion(AngVel.x, AngVel.y, AngVel.z, 0f);
        var result = spin * Current;
        return new Quaternion(0.5f * result.x, 0.5f * result.y, 0.5f * result.z, 0.5f * result.w);
    }

    public static Vector3 DerivToAngVel (Quaternion Current, Quaternion Deriv)
    {
        var result = Deriv * Quaternion.Inverse(Current);
        return new Vector3(2f * result.x, 2f * result.y, 2f * result.z);
    }

    public static Quaternion IntegrateRotation (Quaternion Rotation, Vector3 AngularVelocity, float DeltaTime)
    {
        var deriv = AngVelToDeriv(Rotation, AngularVelocity);
        // One explicit Euler step on the four components, renormalized back to a unit quaternion.
        var pred = new Vector4(
            Rotation.x + deriv.x * DeltaTime,
            Rotation.y + deriv.y * DeltaTime,
            Rotation.z + deriv.z * DeltaTime,
            Rotation.w + deriv.w * DeltaTime).normalized;

        return new Quaternion(pred.x, pred.y, pred.z, pred.w);
    }

    public static Quaternion SmoothDamp (Quaternion rot, Quaternion target, ref Quaternion deriv, float time)
    {
        // account for double-cover
        var Dot = Quaternion.Dot(rot, target);
        // q and -q are the same rotation, so flipping the target onto rot's hemisphere keeps the
        // damping on the shorter arc.
        var Multi = Dot > 0f ? 1f : -1f;
        target.x *= Multi;
        target.y *= Multi;
        target.z *= Multi;
        target.w *= Multi;

        // smooth damp (nlerp approx)
        var result = new Vector4(
            Mathf.SmoothDamp(rot.x, target.x, ref deriv.x, time),
            Mathf.SmoothDamp(rot.y, target.y, ref deriv.y, time),
            Mathf.SmoothDamp(rot.z, target.z, ref deriv.z, time),
            Mathf.SmoothDamp(rot.w, target.w, ref deriv.w, time)).normalized;

        // compute deriv
        var dtInv = 1f / Time.deltaTime;
        // deriv is replaced by the actual rate of the normalized result, so the next call starts
        // from the motion really taken.
        deriv.x = (result.x - rot.x) * dtInv;
        deriv.y = (result.y - rot.y) * dtInv;
        deriv.z = (result.z - rot.z) * dtInv;
        deriv.w = (result.w - rot.w) * dtInv;

        return new Quaternion(result.x, result.y, result.z, result.w);
    }
}
