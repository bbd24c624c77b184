/*
 * Registers the log window target type with NLog under the name iLogicLogWindow.
 */
using NLog;
using NLog.Config;

namespace Autodesk.iLogic.UI.Logger
{
	class NLogCustomizer
	{
		public static void Initialize()
		{
			LogManager.Setup().SetupExtensions(ext =>
			{
				ext.RegisterTarget<iLogicLogWindowTarget>("iLogicLogWindow");
			});
		}
	}
}
