using System;
using UnityEngine;

namespace tapSolder
{
    /// <summary>
    /// Eases a shown value toward a target, one step per UpdateValue call.
    /// </summary>
    public class SmoothFloatChanger
    {
        private float curValue;
        private float targetValue;

        public float CurValue => curValue;

        public void Init(float value)
        {
            curValue = value;
            targetValue = value;
        }

        public void SetNewValue(float value)
        {
            targetValue = value;
        }

        /// <summary>
        /// Moves a quarter of the gap, at least one unit, so the value settles within a second at
        /// 30 fps.
        /// </summary>
        public bool UpdateValue()
        {
            return UpdateValue(Mathf.Max(Mathf.Abs(targetValue - curValue) * 0.25f, 1f));
        }

        /// <summary>
        /// Moves at most maxStep toward the target; returns whether the value moved.
        /// </summary>
        public bool UpdateValue(float maxStep)
        {
            if (curValue == targetValue)
            {
                return false;
            }

            curValue = Mathf.MoveTowards(curValue, targetValue, maxStep);
            return true;
        }
    }

    /// <summary>
    /// SmoothFloatChanger for whole amounts such as money.
    /// </summary>
    public class SmoothInt64Changer
    {
        private long curValue;
        private long targetValue;

        public long CurValue => curValue;

        public void Init(long value)
        {
            curValue = value;
            targetValue = value;
        }

        public void SetNewValue(long value)
        {
            targetValue = value;
        }

        /// <summary>
        /// Moves a quarter of the gap, at least one unit; returns whether the value moved.
        /// </summary>
        public bool UpdateValue()
        {
            if (curValue == targetValue)
            {
                return false;
            }

            long step = (targetValue - curValue) / 4;
            curValue += step != 0 ? step : Math.Sign(targetValue - curValue);
            return true;
        }
    }
}
