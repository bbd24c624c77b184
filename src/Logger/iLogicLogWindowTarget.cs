using System;
using System.Threading;
using Autodesk.iLogic.Common.Utility;
using NLog;
using NLog.Targets;

namespace Autodesk.iLogic.UI.Logger;

// This target cannot run async!!

/// <summary>
/// iLogic's logger target for displaying logs in the Rule Logger.<br></br>
/// This NLog target integrates iLogic's logging system with an Inventor dockable window, 
/// handling UI thread synchronization and window lifecycle management.
/// </summary>
/// <remarks>
/// Key responsibilities:
/// - Ensures dock window creation happens on UI thread (see <see cref="EnsureWindowAndLogMessage"/>)
/// - Uses <see cref="SynchronizationContextUtil"/> due to different UI behaviors between VSTA and IDE environments
/// - Thread-safe access to the static <see cref="LogWindow.Instance"/>
/// - Direct NLog-to-UI bridge without additional log entry wrappers
/// </remarks>
/// <example>
/// <code>
/// // NLog.config example:
/// &lt;targets&gt;
///   &lt;target name="iLogicLogWindowTarget" 
///           type="WpfControl" 
///           layout="[${longdate}] [${level:uppercase=true}] ${message}" /&gt;
/// &lt;/targets&gt;
/// </code>
/// </example>
/// <seealso cref="LogWindow.LogMessage"/>
/// <seealso cref="SynchronizationContextUtil"/>
[Target("WpfControl")]
public sealed class iLogicLogWindowTarget : TargetWithLayout
{
    public string SampleParameter { get; set; } = null!;

    protected override void Write(LogEventInfo logEvent)
    {
        // Rendered on the logging thread before marshaling, so the UI thread receives only a
        // finished string.
        var logMessage = Layout.Render(logEvent);
        RunOnUiThread(() =>
        {
            EnsureWindowAndLogMessage(logMessage);
        });
    }

    private static void EnsureWindowAndLogMessage(string logMessage)
    {
        // Ensure log window's creation
        if (LogWindow.Instance == null)
        {
            // This creates the docking window's control with `LogWindow.Instance` inside, so it will call `LogWindow.Instance.SetContainerIsVisible(...)` after creation.
            // Important: DON'T put the window's creation into the async call!
            // Inventor docking window doesn't allow initialization via async/delegate call (feel free to check that with modal dialog runs within Inventor's Rule container).
            LoggerDockableWindow.EnsureCreated(visibilityFlag: true);
        }
        // Log the new message
        LogWindow.Instance?.LogMessage(logMessage);
    }

    private static void RunOnUiThread(Action action)
    {
        var synchronizationContext = SynchronizationContextUtil.UsefulSynchronizationContext;

        if (synchronizationContext == null)
        {
            // With no context, the action runs on the calling thread.
            action();
        }
        else
        {
            // Send blocks until the action completes on the UI thread, so Write returns only after
            // the message is logged or the action throws.
            synchronizationContext.Send(_ => action(), null!); // Synchronous execution
        }
    }
}
