/*
 * Carries one pipe message either as text or as a byte buffer with a length; the string
 * constructor leaves Data null and Len 0.
 */
using System;

namespace GALNEREN.Update.Client
{
    public class PipeEventArgs
    {
        public byte[] Data { get; protected set; }
        public int Len { get; protected set; }
        public string String { get; protected set; }

        public PipeEventArgs(string str)
        {
            String = str;
        }

        public PipeEventArgs(byte[] data, int len)
        {
            Data = data;
            Len = len;
        }
    }
}
