using UnityEngine;

/// <summary>
/// What the host hands to a hot-update class: its class name and the host objects it works on.
/// </summary>
public class HotFixedObject
{
    public string hotFixedClassName;
    public HotFixedData[] datas;

    public class HotFixedData
    {
        public Object o;
        public Component compoent;
    }
}
