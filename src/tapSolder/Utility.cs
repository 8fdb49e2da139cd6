using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace tapSolder
{
    public static class StringParser
    {
        private static readonly NumberFormatInfo moneyFormat = new NumberFormatInfo { NumberGroupSeparator = " " };

        /// <summary>
        /// Money with its thousands grouped: 12345 gives "12 345".
        /// </summary>
        public static string GetMoneyStringFormat(long money)
        {
            return money.ToString("#,0", moneyFormat);
        }
    }

    public static class Utility
    {
        /// <summary>
        /// Shuffles the list in place.
        /// </summary>
        public static void Shuffle<T>(IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = Random.Range(0, i + 1);
                T temp = list[i];
                list[i] = list[j];
                list[j] = temp;
            }
        }
    }

    public static class TransformExtensions
    {
        public static void LookAt2D(this Transform transform, Vector3 direction, Transform target)
        {
            transform.LookAt2D(direction, target.position);
        }

        /// <summary>
        /// Turns the transform about z so that the given world direction points at the target.
        /// </summary>
        public static void LookAt2D(this Transform transform, Vector3 direction, Vector3 target)
        {
            Vector3 toTarget = target - transform.position;
            // Already at the target: no direction to turn to.
            if (toTarget.x == 0 && toTarget.y == 0)
            {
                return;
            }

            float angle = (Mathf.Atan2(toTarget.y, toTarget.x) - Mathf.Atan2(direction.y, direction.x)) * Mathf.Rad2Deg;
            transform.Rotate(Vector3.forward, angle, Space.World);
        }
    }
}
