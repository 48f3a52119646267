// Stand-in for Lottie.Forms.Droid.AnimationViewRenderer: the renderer's registration, which has nothing to register here.
namespace Lottie.Forms.Droid
{
    public static class AnimationViewRenderer
    {
        public static void Init()
        {
        }
    }
}
