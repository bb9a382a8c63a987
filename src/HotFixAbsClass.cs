/// <summary>
/// Base of the hot-update classes that the host drives; scripts override the lifecycle they need and
/// reach the host through HotFixAbsClassAdapter.
/// </summary>
public abstract class HotFixAbsClass
{
    public virtual void Instantiate(HotFixedObject obj)
    {
    }

    public virtual void Awake()
    {
    }

    public virtual void Start()
    {
    }

    public virtual void Update()
    {
    }

    public virtual void LateUpdate()
    {
    }

    public virtual void FixedUpdate()
    {
    }

    public virtual void OnDestory()
    {
    }
}
