// Stand-in for FarseerPhysics.Settings (Farseer Physics 3.5): the solver's iteration counts.
namespace FarseerPhysics
{
    public static class Settings
    {
        public static int VelocityIterations = 8;
        internal const int PositionIterations = 3;
    }
}
