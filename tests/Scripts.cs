using System;
using System.Collections;
using System.Collections.Generic;

// Module scripts: Player.Scripts() loads this assembly's bytes into the program's script domain, where
// they talk to the host only through its own types (LogUtils).
namespace Scripts
{
    public class Key : IComparable<Key>
    {
        public int value;
        public Key(int value) { this.value = value; }
        public int CompareTo(Key other) => value.CompareTo(other.value);
        public override string ToString() => value.ToString();
    }

    /// <summary>Keys are equal by their last digit, and sort in descending order.</summary>
    public class KeyComparer : IEqualityComparer<Key>, IComparer<Key>
    {
        public bool Equals(Key x, Key y) => x.value % 10 == y.value % 10;
        public int GetHashCode(Key key) => key.value % 10;
        public int Compare(Key x, Key y) => y.value.CompareTo(x.value);
    }

    public class Lesson : HotFixAbsClass
    {
        public override void Awake()
        {
            LogUtils.Log("Lesson Awake");
            base.Awake();
        }
        public override string ToString() => "Lesson script";
    }

    public class Blank : HotFixAbsClass { }

    public class Countdown : IEnumerator<object>
    {
        int left = 3;
        public object Current => left;
        public bool MoveNext()
        {
            LogUtils.Log("Countdown " + left);
            return --left > 0;
        }
        public void Reset() { left = 3; }
        public void Dispose() { }
    }
}
