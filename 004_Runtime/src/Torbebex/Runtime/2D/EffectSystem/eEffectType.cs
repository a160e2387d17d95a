/*
 * Six effect kinds: counting, open-ended processing, fade in, fade out and two cross-fade
 * directions.
 */
namespace Torbebex.Falcon.RUNTIME.EffectSystem
{
    public enum eEffectType
    {
        JustCount, JustProcess, FadeIn, FadeOut, CrossFadeAB, CrossFadeBA
    }
}
