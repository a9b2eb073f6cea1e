// Small working replacement for the outside motorcycle-controller asset, which can't be had here:
// the gas pedal's input raises the speed (km/h) up to a top speed, the brake pedal's lowers it to no
// less than 0, and the distance ridden (km) grows with the speed. Disabled, it gets no Update.
using System;
using UnityEngine;

public class RMCRealisticMotorcycleController : MonoBehaviour
{

    public RCCUIController gasPedal;

    public RCCUIController brakePedal;

    public float topSpeed = 160;

    public float acceleration = 20;

    public float braking = 40;

    public float Speed;

    public float distance;

    void Update()
    {

        Speed = Math.Clamp(Speed + (gasPedal.input * acceleration - brakePedal.input * braking) * Time.deltaTime, 0, topSpeed);
        distance += Speed * Time.deltaTime / 3600;

    }

}
