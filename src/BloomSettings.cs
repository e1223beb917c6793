namespace PRIRATIX
{
    /// <summary>
    /// How the bloom post-process blurs the bright parts of the picture. PostProcessor picks one of
    /// the presets.
    /// </summary>
    public class BloomSettings
    {
        // Controls how much blurring is applied to the bloom image.
        public readonly float BlurAmount;

        public BloomSettings(float blurAmount)
        {
            BlurAmount = blurAmount;
        }

        // Default, soft, desaturated, saturated, blurry and subtle.
        public static BloomSettings[] PresetSettings =
        {
            new BloomSettings(4),
            new BloomSettings(4),
            new BloomSettings(2),
            new BloomSettings(2),
            new BloomSettings(8),
            new BloomSettings(2),
        };
    }
}
