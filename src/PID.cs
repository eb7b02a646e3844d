/*
 * PID controller whose Update weighs the current error, its running time-weighted sum and its rate
 * of change by the three factors.
 */
using System;
using UnityEngine;

[Serializable]
public class PID
{
    public float pFactor, iFactor, dFactor;

    private float integral;
    private float lastError;

    public PID(float pFactor, float iFactor, float dFactor)
    {
        this.pFactor = pFactor;
        this.iFactor = iFactor;
        this.dFactor = dFactor;
    }

    public float Update(float setpoint, float actual, float timeFrame)
    {
        float present = setpoint - actual;
        integral += present * timeFrame;
        // The first call compares against a zero lastError, and timeFrame must be nonzero.
        float deriv = (present - lastError) / timeFrame;
        lastError = present;
        return present * pFactor + integral * iFactor + deriv * dFactor;
    }
}
