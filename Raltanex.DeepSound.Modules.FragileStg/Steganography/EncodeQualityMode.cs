namespace Raltanex.DeepSound.Steganography.Fragile
{
    /// <summary>
    /// The value divides Coder.BuffSize into the hidden bytes one element carries: each sample
    /// carries 16 / value bits.
    /// </summary>
    public enum EncodeQualityMode
    {
        High = 16,
        Normal = 8,
        Low = 4,
    }
}
