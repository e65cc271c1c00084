using System;
using System.Linq;
using System.Numerics;

namespace Raltanex.Utils
{
    public class WaveTools
    {
        /// <summary>
        /// Converts an unsigned 16 bit buffer to samples
        /// </summary>
        /// <param name="buffer">The 16 bit unsigned Wave buffer</param>
        /// <returns>The samples in complex form</returns>
        public static Complex[] WaveBufferToComplex(byte[] buffer)
        {
            Int16 sample = 0;
            Complex[] FFTData = new Complex[buffer.Length / 2];
            for (int index = 0; index < buffer.Length; index += 2)
            {
                int bufferIndex = index / 2;
                sample = buffer[index + 1];
                sample <<= 8;
                sample += buffer[index];
                FFTData[bufferIndex] = new Complex(sample, 0);
            }

            return FFTData;
        }

        /// <summary>
        /// Converts an array of complex data into a wave buffer
        /// </summary>
        /// <param name="samples">The complex samples, these are real amplitude values 0-32767</param>
        /// <returns>The 16 bit wave buffer</returns>
        public static byte[] ComplexToWaveBuffer(Complex[] samples)
        {
            byte[] FFTWaveTemp = new byte[samples.Length * 2];
            for (int i = 0; i < samples.Length; i++)
            {
                short sample = (short)samples[i].Real;
                FFTWaveTemp[i * 2] = (byte)sample;
                FFTWaveTemp[(i * 2) + 1] = (byte)(sample >> 8);
            }

            return FFTWaveTemp;
        }

        public static Tuple<short[], short[]> SplitShortBufferStereo(short[] buffer)
        {
            short[] channel1 = new short[buffer.Length / 2];
            short[] channel2 = new short[buffer.Length / 2];

            for (int i = 0; i < buffer.Length; i += 2)
            {
                channel1[i / 2] = buffer[i];
                channel2[i / 2] = buffer[i + 1];
            }

            return new Tuple<short[], short[]>(channel1, channel2);
        }

        public static short[] JoinShortBufferStereo(short[] firstChannel, short[] secondChannel)
        {
            if (firstChannel.Length != secondChannel.Length)
                throw new ArgumentException("FirstChannel and secondChannel must have same length");
            short[] result = new short[firstChannel.Length * 2];

            for (int i = 0; i < result.Length; i += 2)
            {
                result[i] = firstChannel[i / 2];
                result[i + 1] = secondChannel[i / 2];
            }
            return result;
        }

        /// <summary>
        /// Converts signed 16 bit pairs into short values
        /// </summary>
        /// <param name="buffer">The wave buffer as 16 bits unsigned</param>
        /// <returns>An array of 16 bits signed values</returns>
        public static short[] WaveBufferToShortBuffer(byte[] buffer)
        {
            short[] result = new short[buffer.Length / 2];

            for (int i = 0; i < result.Length * 2; i += 2)
            {
                int bufferIndex = i / 2;
                result[bufferIndex] = buffer[i + 1];
                result[bufferIndex] <<= 8;
                result[bufferIndex] += buffer[i];
            }

            return result;
        }

        /// <summary>
        /// Converts a sample array into an unsigned 16 bit Wave buffer
        /// </summary>
        /// <param name="samples">The samples, these are real amplitude values 0-32767</param>
        /// <returns>The 16 bit wave buffer</returns>
        public static byte[] ShortBufferToWaveBuffer(short[] samples)
        {
            byte[] convertedSamples = new byte[samples.Length * 2];
            for (int i = 0; i < samples.Length; i++)
            {
                short sample = samples[i];

                convertedSamples[i * 2] = (byte)sample;
                convertedSamples[(i * 2) + 1] = (byte)(sample >> 8);
            }

            return convertedSamples;
        }

        /// <summary>
        /// Computes the mean absolute amplitude of the samples, normalized to the 16 bit maximum
        /// </summary>
        public static double DetectSt(short[] channelData)
        {
            return channelData.Sum(item => Math.Abs((double)item)) / channelData.Length / (double)short.MaxValue;
        }
    }
}
