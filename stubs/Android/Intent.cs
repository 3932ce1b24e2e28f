// Stand-in for Android's android.content.Intent, java.util.ArrayList and the pending intent / intent sender of a buy
// intent on the device.
using System;
using System.Collections.Generic;

namespace AndroidDevice
{
    [JavaClass("android.content.Intent")]
    internal class Intent
    {
        internal const string ACTION_CHOOSER = "android.intent.action.CHOOSER";
        internal const string EXTRA_INTENT = "android.intent.extra.INTENT";
        internal const string EXTRA_TEXT = "android.intent.extra.TEXT";

        internal readonly string action;
        internal string package;
        internal string type;
        internal int flags;
        internal readonly JavaBundle extras = new JavaBundle();

        public Intent(string action)
        {
            this.action = action;
        }

        public Intent setPackage(string packageName)
        {
            package = packageName;
            return this;
        }

        public Intent addFlags(int flags)
        {
            this.flags |= flags;
            return this;
        }

        public Intent setType(string type)
        {
            this.type = type;
            return this;
        }

        public Intent putExtra(string name, string value)
        {
            extras.putString(name, value);
            return this;
        }

        public static Intent createChooser(Intent target, string title)
        {
            // The title argument is ignored here; Android's createChooser also stores a non-null
            // title in the chooser's extras under EXTRA_TITLE.
            Intent chooser = new Intent(ACTION_CHOOSER);
            chooser.extras.putParcelable(EXTRA_INTENT, target);
            return chooser;
        }
    }

    [JavaClass("java.util.ArrayList")]
    internal class JavaList : List<object>
    {
        public bool add(object item)
        {
            Add(item);
            return true;
        }

        public object get(int index)
        {
            return this[index];
        }

        public int size()
        {
            return Count;
        }

        public bool isEmpty()
        {
            return Count == 0;
        }
    }

    // Another app's activity that the game may start for a result: it fills the result's data and gives its result code.
    internal class PendingIntent
    {
        readonly Func<Intent, int> activity;

        internal PendingIntent(Func<Intent, int> activity)
        {
            this.activity = activity;
        }

        public IntentSender getIntentSender()
        {
            return new IntentSender(this);
        }

        internal int send(Intent result)
        {
            return activity(result);
        }
    }

    internal class IntentSender
    {
        internal readonly PendingIntent target;

        internal IntentSender(PendingIntent target)
        {
            this.target = target;
        }
    }
}
