using System;

namespace Zenvodor.Common.Cocos2d
{
    /// <summary>
    /// Float maths for the engine's angles: bodies turn in radians, nodes in degrees.
    /// </summary>
    public static class MathF
    {
        public const float PI2 = (float)(Math.PI * 2);

        public static float ConvertToDegrees(float radians)
        {
            return radians * 180f / (float)Math.PI;
        }
    }

    public static class MathUtils
    {
        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : (value > max ? max : value);
        }
    }
}
