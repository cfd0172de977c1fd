// Stand-in for the phone's Java side (AndroidJNI, jvalue): lookups answer non-zero handles, strings are kept by
// handle and count as local references until their local frame is popped (past 512 the phone aborts), and
// CallVoidMethod records the call and prints the method's name and its arguments.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct jvalue
    {
        public bool z;
        public byte b;
        public char c;
        public short s;
        public int i;
        public long j;
        public float f;
        public double d;
        public IntPtr l;
    }

    public static class AndroidJNI
    {
        static readonly List<string> sHandles = new List<string> { null };

        /// <summary>Every call made, as "Method(arguments)".</summary>
        public static readonly List<string> Calls = new List<string>();

        static IntPtr Handle(string what)
        {
            sHandles.Add(what);
            return new IntPtr(sHandles.Count - 1);
        }
        static string What(IntPtr handle) { int i = handle.ToInt32(); return i > 0 && i < sHandles.Count ? sHandles[i] : null; }

        public static IntPtr FindClass(string name) { return Handle(name); }
        public static void ExceptionClear() { }
        public static IntPtr GetStaticFieldID(IntPtr clazz, string name, string sig) { return Handle(name); }
        public static IntPtr GetStaticObjectField(IntPtr clazz, IntPtr fieldID) { return Handle(What(fieldID)); }
        public static IntPtr NewGlobalRef(IntPtr obj) { return obj; }
        /// <summary>The handle keeps "name signature".</summary>
        public static IntPtr GetMethodID(IntPtr clazz, string name, string sig) { return Handle(name + " " + sig); }
        static int sLocalReferences;
        static readonly Stack<int> sLocalFrames = new Stack<int>();

        public static IntPtr NewStringUTF(string bytes)
        {
            if (++sLocalReferences > 512) throw new InvalidOperationException("JNI ERROR: local reference table overflow (max=512)");
            return Handle(bytes);
        }
        public static int PushLocalFrame(int capacity) { sLocalFrames.Push(sLocalReferences); return 0; }
        public static IntPtr PopLocalFrame(IntPtr result) { sLocalReferences = sLocalFrames.Pop(); return result; }

        /// <summary>Arguments are read by the method's signature: Z as bool, I as int, an object as the string it holds.</summary>
        public static void CallVoidMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            string[] lMethod = (What(methodID) ?? "? ()V").Split(' ');
            var lArguments = new List<string>();
            string lSignature = lMethod[1];
            for (int p = 1, n = 0; lSignature[p] != ')'; p++, n++)
            {
                char lType = lSignature[p];
                if (lType == 'L') p = lSignature.IndexOf(';', p);
                lArguments.Add(lType == 'Z' ? args[n].z.ToString().ToLowerInvariant() : lType == 'I' ? args[n].i.ToString()
                    : lType == 'L' ? "\"" + What(args[n].l) + "\"" : lType == 'F' ? args[n].f.ToString() : args[n].j.ToString());
            }
            string lCall = lMethod[0] + "(" + string.Join(", ", lArguments) + ")";
            Calls.Add(lCall);
            Console.WriteLine("phone: " + lCall);
        }
    }
}
