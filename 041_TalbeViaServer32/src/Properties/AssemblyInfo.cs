// log4net reads its settings from the program's .config and watches it for changes.
[assembly: log4net.Config.XmlConfigurator(Watch = true)]
