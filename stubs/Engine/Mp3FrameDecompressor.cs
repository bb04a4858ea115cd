// Stand-in for NLayer.NAudioSupport, which no registry serves: NAudio's IMp3FrameDecompressor
// decoding each MP3 frame with NLayer (served) into 16-bit PCM, so that Mp3FileReaderBase decodes
// MP3 where Windows' ACM codec is missing. Written from its callers, not the original.
using System;
using NAudio.Wave;
using NLayer;

namespace NLayer.NAudioSupport
{
    public class Mp3FrameDecompressor : IMp3FrameDecompressor
    {
        private readonly MpegFrameDecoder decoder = new MpegFrameDecoder();
        private readonly float[] samples = new float[1152 * 2];

        public Mp3FrameDecompressor(WaveFormat sourceFormat)
        {
            OutputFormat = new WaveFormat(sourceFormat.SampleRate, 16, sourceFormat.Channels);
        }

        public WaveFormat OutputFormat { get; }

        public int DecompressFrame(Mp3Frame frame, byte[] dest, int destOffset)
        {
            int count = decoder.DecodeFrame(new Frame(frame), samples, 0);
            for (int i = 0; i < count; i++)
            {
                short pcm = (short)Math.Round(Math.Clamp(samples[i], -1f, 1f) * short.MaxValue);
                dest[destOffset + 2 * i] = (byte)pcm;
                dest[destOffset + 2 * i + 1] = (byte)(pcm >> 8);
            }
            return count * 2;
        }

        public void Reset() => decoder.Reset();

        public void Dispose() { }

        /// <summary>NAudio's parsed frame seen as NLayer's: the header fields and a bit reader over the data after the header and CRC.</summary>
        private class Frame : IMpegFrame
        {
            private readonly Mp3Frame frame;
            private int bit;

            public Frame(Mp3Frame frame)
            {
                this.frame = frame;
                Reset();
            }

            public int SampleRate => frame.SampleRate;
            public int SampleRateIndex => (frame.RawData[2] >> 2) & 3;
            public int FrameLength => frame.FrameLength;
            public int BitRate => frame.BitRate;
            public MpegVersion Version => frame.MpegVersion == NAudio.Wave.MpegVersion.Version1 ? MpegVersion.Version1
                : frame.MpegVersion == NAudio.Wave.MpegVersion.Version2 ? MpegVersion.Version2 : MpegVersion.Version25;
            public MpegLayer Layer => (MpegLayer)(4 - (int)frame.MpegLayer);
            public MpegChannelMode ChannelMode => (MpegChannelMode)(int)frame.ChannelMode;
            public int ChannelModeExtension => frame.ChannelExtension;
            public int SampleCount => frame.SampleCount;
            public int BitRateIndex => frame.BitRateIndex;
            public bool IsCopyrighted => frame.Copyright;
            public bool HasCrc => frame.CrcPresent;
            public bool IsCorrupted => false;

            public void Reset() => bit = 8 * (HasCrc ? 6 : 4);

            public int ReadBits(int bitCount)
            {
                int value = 0;
                for (int i = 0; i < bitCount; i++, bit++)
                {
                    int b = bit / 8 < frame.RawData.Length ? frame.RawData[bit / 8] : 0;
                    value = (value << 1) | ((b >> (7 - bit % 8)) & 1);
                }
                return value;
            }
        }
    }
}
