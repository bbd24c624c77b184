/*
 * Tests logger setup: NLogCustomizer.Initialize registers the iLogicLogWindow target type so that
 * NLog XML configuration can resolve it, and LoggerDockableWindow builds its window from the
 * static Application and ClientId. The window is created once and stays hidden, and its help event
 * opens the logger's help topic.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.iLogic.Core.LogWrapper;
using Autodesk.iLogic.UI.Logger;
using NLog;
using NLog.Config;
using Xunit;

namespace RulesUi.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void RegisteredTargetTypeLoadsFromConfiguration()
        {
            // The registration must come before parsing; throwConfigExceptions makes an unknown
            // target type throw instead of being skipped.
            NLogCustomizer.Initialize();
            var configuration = XmlLoggingConfiguration.CreateFromXmlString(
                "<nlog throwConfigExceptions='true'><targets>" +
                "<target name='window' type='iLogicLogWindow' layout='${level}|${message}' />" +
                "</targets><rules><logger name='*' minlevel='Info' writeTo='window' /></rules></nlog>");

            var target = Assert.IsType<iLogicLogWindowTarget>(configuration.FindTargetByName("window"));
            // The configured layout renders the level and the message joined by a bar, so
            // "Info|hello".
            Assert.Equal("Info|hello", target.Layout.Render(new LogEventInfo(LogLevel.Info, "test", "hello")));
        }

        [Fact]
        public void DockableWindowIsCreatedOnceAndHidden()
        {
            LoggerDockableWindow.Application = null;
            LoggerDockableWindow.ClientId = "client";
            // Application and ClientId are both required; each missing value throws before any
            // window is made.
            Assert.Throws<ArgumentNullException>(() => LoggerDockableWindow.EnsureCreated(false));

            var application = new Inventor.Application();
            LoggerDockableWindow.Application = application;
            LoggerDockableWindow.ClientId = null;
            Assert.Throws<ArgumentNullException>(() => LoggerDockableWindow.EnsureCreated(false));

            LoggerDockableWindow.ClientId = "client";
            LoggerDockableWindow.EnsureCreated(false);
            // The second call adds no second window.
            LoggerDockableWindow.EnsureCreated(false);

            var window = Assert.Single(application.UserInterfaceManager.DockableWindows);
            Assert.False(window.Visible);
            Assert.False(LoggerDockableWindow.Visible);
            Assert.Equal("Rule Logger", window.Title);

            // The help handler marks the event handled and opens the Rule_Logger.htm topic.
            LoggerDockableWindow.DockableWindowEventsOnHelp(window, null, out var handlingCode);
            Assert.Equal(Inventor.HandlingCodeEnum.kEventHandled, handlingCode);
            Assert.Equal("Rule_Logger.htm", application.HelpManager.DisplayedTopic);
        }
    }
}
