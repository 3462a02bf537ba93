/*
 * Shows a force field resistance sprite, scaled by Init. SetDirection turns it to point opposite
 * the given velocity, at most once every 0.05 seconds.
 */
using UnityEngine;

public class ForceFieldResistance : MonoBehaviour
{
    public UISprite spResistance;

    private float rotationTimer;

    public void Init(float _useForceFieldResistanceScale)
    {
        spResistance.transform.localScale = new Vector3(_useForceFieldResistanceScale, _useForceFieldResistanceScale, _useForceFieldResistanceScale);
    }

    public void SetDirection(Vector3 _velocity) {
        if (rotationTimer < Time.time)
        {
            transform.localRotation = Quaternion.FromToRotation(Vector3.up, -_velocity);
            rotationTimer = Time.time + 0.05f;
        }
    }
}
