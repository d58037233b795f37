/*
 * Hosts a COM ActiveX control in Windows Forms and forwards calls to it. AxHost creates the
 * control from the class id, then AttachInterfaces stores the control's dispatch interface in ocx.
 * Each public method checks ocx and passes its string arguments to the same-named control method.
 * CreateSink and DetachSink connect and disconnect an event sink through a connection-point
 * cookie.
 */
namespace AxLinkersLib
{
  /// <summary>
  /// The class id in this attribute matches the string passed to the base constructor.
  /// </summary>
  [System.Windows.Forms.AxHost.ClsidAttribute("{3095db6d-961e-488c-b592-21f32228d055}")]
[System.ComponentModel.DesignTimeVisibleAttribute(true)]
public class AxLinkers : System.Windows.Forms.AxHost
{
  /// <summary>
  /// Stays null until AttachInterfaces succeeds, so every forwarding method checks it first.
  /// </summary>
  private LinkersLib._DLinkers ocx;
  private AxLinkersEventMulticaster eventMulticaster;
  /// <summary>
  /// Set by CreateSink and disconnected by DetachSink; the sink stays connected between the two
  /// calls.
  /// </summary>
  private System.Windows.Forms.AxHost.ConnectionPointCookie cookie;
  public AxLinkers() : 
    base("3095db6d-961e-488c-b592-21f32228d055")
  {
    // The designer's about-box action routes to AboutBox, so it throws while ocx is null.
    base.SetAboutBoxDelegate(new System.Windows.Forms.AxHost.AboutBoxDelegate(this.AboutBox));
  }
  public virtual string GetLinkIdList(string linkFile)
  {
    if ((this.ocx == null))
    {
      // Raised before the control is attached, instead of a NullReferenceException.
      throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetLinkIdList", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }
    return this.ocx.GetLinkIdList(linkFile);
  }
  public virtual string GetLinkArguments(string linkFile)
  {
    if ((this.ocx == null))
    {
      throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetLinkArguments", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }
    return this.ocx.GetLinkArguments(linkFile);
  }
  public virtual string GetLinkString(string linkFile)
  {
    if ((this.ocx == null))
    {
      throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetLinkString", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }
    return this.ocx.GetLinkString(linkFile);
  }
  public virtual string GetLinkIconPath(string linkFile)
  {
    if ((this.ocx == null))
    {
      throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetLinkIconPath", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }
    return this.ocx.GetLinkIconPath(linkFile);
  }
  public virtual string GetLinkPath(string linkFile)
  {
    if ((this.ocx == null))
    {
      throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetLinkPath", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }
    return this.ocx.GetLinkPath(linkFile);
  }
  public virtual void CreateLink(string strPathObj, string strPathLink)
  {
    if ((this.ocx == null))
    {
      throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CreateLink", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }
    this.ocx.CreateLink(strPathObj, strPathLink);
  }
  public virtual void AboutBox()
  {
    if ((this.ocx == null))
    {
      throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AboutBox", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
    }
    this.ocx.AboutBox();
  }
  protected override void CreateSink()
  {
    try
    {
      this.eventMulticaster = new AxLinkersEventMulticaster(this);
      // Registers the multicaster as the control's event sink. If this fails, the exception is
      // swallowed, cookie stays null, and DetachSink's Disconnect call then throws into its own
      // empty catch.
      this.cookie = new System.Windows.Forms.AxHost.ConnectionPointCookie(this.ocx, this.eventMulticaster, typeof(LinkersLib._DLinkersEvents));
    }
    catch (System.Exception )
    {
    }
    
  }
  protected override void DetachSink()
  {
    try
    {
      this.cookie.Disconnect();
    }
    catch (System.Exception )
    {
    }
    
  }
  protected override void AttachInterfaces()
  {
    try
    {
      // If the cast fails, the catch leaves ocx null.
      this.ocx = ((LinkersLib._DLinkers)(this.GetOcx()));
    }
    catch (System.Exception )
    {
    }
    
  }
}


/// <summary>
/// Keeps its parent host for the control's event calls.
/// </summary>
public class AxLinkersEventMulticaster : LinkersLib._DLinkersEvents
{
  private AxLinkers parent;
  public AxLinkersEventMulticaster(AxLinkers parent)
  {
    this.parent = parent;
  }
}
}
