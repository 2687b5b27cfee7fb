/*
 * A PID controller that the caller steps once per tick with the current value, the target and the
 * elapsed time. The abstract generic base holds four float gains, serialized for editing, plus the
 * running integral and previous error that carry state between calls. PidControllerFloat
 * implements Step for floats, and each call updates that shared state. Calls must therefore arrive
 * in time order on one instance.
 */
using System;
using UnityEngine;

namespace MIVIRO
{
    /// <summary>
    /// A generic PID controller capable of stepping any value type that supports
    /// the operators "-", "+", and "*" with floating-point types.
    /// </summary>
    /// <typeparam name="T">Type to perform PID stepping on.</typeparam>
    public abstract class PidController<T>
        where T : struct,
                                IComparable,
                                IComparable<T>,
                                IConvertible,
                                IEquatable<T>,
                                IFormattable
    {
        public abstract T Step(T currentValue, T desiredValue, float dt);


        [SerializeField]
        private float m_pGain;
        [SerializeField]
        private float m_iGain;
        [SerializeField]
        private float m_dGain;
        [SerializeField]
        private float m_masterGain = 1.0f;

        private T m_integral;
        private T m_previousError;




        public PidController() : this(1.0f, 0.0f, 0.0f, 0.0f) { }

        public PidController(float masterGain, float pGain, float iGain, float dGain)
        {
            MasterGain = masterGain;
            PGain = pGain;
            IGain = iGain;
            DGain = dGain;
        }


        public float MasterGain
        {
            get { return m_masterGain; }
            set { m_masterGain = value; }
        }

        public float PGain
        {
            get { return m_pGain; }
            set { m_pGain = value; }
        }

        public float IGain
        {
            get { return m_iGain; }
            set { m_iGain = value; }
        }

        public float DGain
        {
            get { return m_dGain; }
            set { m_dGain = value; }
        }

        protected T Integral
        {
            get { return m_integral; }
            set { m_integral = value; }
        }

        protected T PreviousError
        {
            get { return m_previousError; }
            set { m_previousError = value; }
        }
    }


    /// <summary>
    /// A class representing a PID controller that operates on float values.
    /// </summary>
    [Serializable]
    public class PidControllerFloat : PidController<float>
    {
        public PidControllerFloat() : this(1.0f, 0.0f, 0.0f, 0.0f) { }

        public PidControllerFloat(float masterGain, float pGain, float iGain, float dGain)
            : base(masterGain, pGain, iGain, dGain)
        {
            // The float subclass starts both accumulators at zero, so the first Step sees a
            // previous error of 0.
            Integral = 0.0f;
            PreviousError = 0.0f;
        }



        /// <summary>
        /// Output is currentValue plus the scaled correction, not the correction alone. For
        /// example: current 0, desired 10, dt 0.5, P 1, I 0.2, D 0.1, master 1, fresh state. Error
        /// 10, integral 5, derivative 20, giving 0 + (10 + 1 + 2) = 13.
        /// </summary>
        public override float Step(float currentValue, float desiredValue, float dt)
        {
            float error = desiredValue - currentValue;
            // The integral adds error×dt on every call with no clamp.
            Integral += error * dt;
            // A dt of zero makes this an infinity or NaN, so dt must be positive. On the first
            // call the derivative is error/dt, because PreviousError starts at 0.
            float derivative = (error - PreviousError) / dt;
            PreviousError = error;

            return (currentValue + MasterGain * (PGain * error + IGain * Integral + DGain * derivative));
        }
    }
}
