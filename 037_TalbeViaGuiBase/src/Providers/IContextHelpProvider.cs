using System.Windows.Forms;

namespace TalbeVia.GuiBase.Providers
{
  /// <summary>
  /// Declaration of provider that provides contet help for winforms (controls/form's user interface)
  /// </summary>
  public interface IContextHelpProvider
  {
    /// <summary>
    /// Shows contextual help for current active control. Currently active control
    /// is obtained from form.
    /// </summary>
    void ShowHelpContext();
    
    /// <summary>
    /// Shows contexual help for specified help topic
    /// </summary>
    /// <param name="topicID">Topic identification number</param>
    void ShowHelpTopic(int topicID);

    /// <summary>
    /// Shows Help + index
    /// </summary>
    void ShowHelpIndex();
  }
}
