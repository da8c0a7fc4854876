// Stand-in for the Android device (AndroidJavaClass/AndroidJavaObject): a phone signed with its own certificate; any other class (a payment app) only logs its calls and pays nothing.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        internal readonly string className;
        internal readonly Dictionary<string, object> fields = new Dictionary<string, object>();

        /// <summary>
        /// The arguments are ignored, unlike Unity, which passes them to the Java constructor; only
        /// the class name is kept, and StandInPhone answers every call from it.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return StandInPhone.As<T>(StandInPhone.Call(this, methodName, args));
        }

        public void Call(string methodName, params object[] args)
        {
            StandInPhone.Call(this, methodName, args);
        }

        public T Get<T>(string fieldName)
        {
            if (fields.TryGetValue(fieldName, out object value))
            {
                return StandInPhone.As<T>(value);
            }
            Debug.Log("[android] " + className + " has no field " + fieldName + " on the stand-in phone");
            return default(T);
        }

        public T GetStatic<T>(string fieldName)
        {
            return StandInPhone.As<T>(StandInPhone.GetStatic(className, fieldName));
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    /// <summary>
    /// The phone behind AndroidJavaObject: the Unity activity, its package manager and the package's
    /// signing certificate. The certificate is the stand-in's own, so its hash never matches the one
    /// the game expects. Calls to any other class are logged and do nothing.
    /// </summary>
    static class StandInPhone
    {
        const string UnityPlayer = "com.unity3d.player.UnityPlayer";
        const string Activity = "com.unity3d.player.UnityPlayerActivity";
        const string PackageManager = "android.app.ApplicationPackageManager";
        const string PackageInfo = "android.content.pm.PackageInfo";
        const string Signature = "android.content.pm.Signature";
        const string PackageName = "com.example.mm";
        const int GetSignatures = 64;
        const int GameCertificateHash = 1057821568;

        static readonly int certificateHash = CertificateHash();

        /// <summary>Signature.hashCode() in Java: Arrays.hashCode of the certificate bytes.</summary>
        static int CertificateHash()
        {
            int hash = 1;
            foreach (byte b in Encoding.UTF8.GetBytes("stand-in debug certificate"))
            {
                hash = unchecked(31 * hash + (sbyte)b);
            }
            // The stand-in phone is never signed with the game's certificate.
            if (hash == GameCertificateHash)
            {
                hash++;
            }
            return hash;
        }

        internal static object GetStatic(string className, string fieldName)
        {
            if (className == UnityPlayer && fieldName == "currentActivity")
            {
                return new AndroidJavaObject(Activity);
            }
            Debug.Log("[android] " + className + " has no static field " + fieldName + " on the stand-in phone");
            return null;
        }

        internal static object Call(AndroidJavaObject target, string methodName, object[] args)
        {
            switch (target.className + "." + methodName)
            {
                case Activity + ".getPackageManager":
                    return new AndroidJavaObject(PackageManager);
                case Activity + ".getPackageName":
                    return PackageName;
                case PackageManager + ".getPackageInfo":
                    // Only this package is known: any other name or argument count gives null and
                    // a log line, where Android's package manager throws NameNotFoundException.
                    if (args.Length == 2 && (args[0] as string) == PackageName)
                    {
                        var info = new AndroidJavaObject(PackageInfo);
                        info.fields["packageName"] = PackageName;
                        bool withSignatures = (Convert.ToInt32(args[1]) & GetSignatures) != 0;
                        info.fields["signatures"] = withSignatures ? new[] { new AndroidJavaObject(Signature) } : null;
                        return info;
                    }
                    Debug.Log("[android] package not found on the stand-in phone: " + (args.Length > 0 ? args[0] : null));
                    return null;
                case Signature + ".hashCode":
                    return certificateHash;
            }
            Debug.Log("[android] " + target.className + "." + methodName + "(" + string.Join(", ", args) + ") does nothing on the stand-in phone");
            return null;
        }

        internal static T As<T>(object value)
        {
            if (value is T t)
            {
                return t;
            }
            return default(T);
        }
    }
}
