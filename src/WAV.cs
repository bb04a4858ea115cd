using System;

/// <summary>
/// Reads 16-bit PCM WAV bytes: the channel count and sample rate from the fmt chunk and the
/// samples of the data chunk, the first channel's as floats in -1..1.
/// </summary>
public class WAV
{
    public float[] LeftChannel { get; }
    public int ChannelCount { get; }
    public int SampleCount { get; }
    public int Frequency { get; }

    public WAV(byte[] wav)
    {
        int pos = 12;
        while (pos + 8 <= wav.Length)
        {
            string chunk = System.Text.Encoding.ASCII.GetString(wav, pos, 4);
            int size = BitConverter.ToInt32(wav, pos + 4);
            pos += 8;
            if (chunk == "fmt ")
            {
                ChannelCount = BitConverter.ToInt16(wav, pos + 2);
                Frequency = BitConverter.ToInt32(wav, pos + 4);
            }
            else if (chunk == "data")
            {
                SampleCount = Math.Min(size, wav.Length - pos) / 2 / ChannelCount;
                LeftChannel = new float[SampleCount];
                for (int i = 0; i < SampleCount; i++)
                    LeftChannel[i] = BitConverter.ToInt16(wav, pos + i * ChannelCount * 2) / 32768f;
                break;
            }
            pos += size + size % 2;
        }
    }

    public override string ToString()
    {
        return string.Format("[WAV: SampleCount={0}, Frequency={1}, ChannelCount={2}]", SampleCount, Frequency, ChannelCount);
    }
}
