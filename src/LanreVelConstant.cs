/*
 * Shared tolerances; EPSILON_VALUE is the threshold pricing inputs and Newton residuals are tested
 * against.
 */
namespace LanreVel
{
    public class LanreVelConstant
    {
        public const double EPSILON_VALUE = 0.00000001D;
        public const float EPSILON_FLOAT_VALUE = 0.000001F;
        public static readonly decimal EPSILON_DECI_VALUE = 0.00000001M;
    }
}
