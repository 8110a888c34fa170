/*
 * Changes the tempo and pitch of WAV bytes on Android by writing them to a temporary file, running
 * the Java SoundTouch class over it, and reading the result back with twelve bytes removed after
 * the first 36. On any other platform the input array comes back unchanged.
 */
using UnityEngine;
using System.IO;
namespace Assets.Scripts.Frame.Helpers
{
    public class PonticelloHelper
    {
        public static byte[] PonticelloAndroid(byte[] buff, float tempo, float pitch)
        {
            string ponticeSource = Path.Combine(Application.persistentDataPath, "ponticeSource.wav");
            string ponticeOutput = Path.Combine(Application.persistentDataPath, "ponticeOut.wav");
            File.WriteAllBytes(ponticeSource, buff);
            using (AndroidJavaObject jo = new AndroidJavaObject("net.surina.soundtouch.SoundTouch"))
            {
                jo.Call("setTempo", tempo);
                jo.Call("setPitchSemiTones", pitch);
                // A non-zero result from processFile is treated as failure, and the method returns
                // null.
                int rs = jo.Call<int>("processFile", ponticeSource, ponticeOutput);
                if (rs != 0)
                    return null;
            }
            byte[] nbuff = File.ReadAllBytes(ponticeOutput);
            // The result is 12 bytes shorter than the output file: bytes 0–35 are kept, bytes
            // 36–47 are dropped, and bytes from 48 onward shift down by 12, so a 1000-byte output
            // yields 988 bytes. Output shorter than 48 bytes makes these copies throw.
            byte[] change = new byte[nbuff.Length - 12];
            int c = 36;
            for (int i = 0; i < 36; i++)
            {
                change[i] = nbuff[i];
            }
            for (int i = 48; i < nbuff.Length; i++)
            {
                change[c] = nbuff[i];
                c++;
            }
            File.Delete(ponticeSource);
            File.Delete(ponticeOutput);
            return change;
        }

        public static byte[] Ponticello(byte[] buff, float tempo, float pitch)
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return PonticelloAndroid(buff, tempo, pitch);
            }
            return buff;
        }

    }
}
