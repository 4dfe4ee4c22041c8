// Stand-in for System.Deployment: ClickOnce deployment of the running program.
using System;

namespace System.Deployment.Application
{
	/// <summary>The ClickOnce deployment of the running program; under Mono a program is never started by ClickOnce.</summary>
	public sealed class ApplicationDeployment
	{
		private ApplicationDeployment()
		{
		}

		/// <summary>Whether the program was started by ClickOnce: never here.</summary>
		public static bool IsNetworkDeployed
		{
			get { return false; }
		}

		/// <summary>The deployment of the running program; a program not started by ClickOnce has none.</summary>
		public static ApplicationDeployment CurrentDeployment
		{
			get { throw new InvalidDeploymentException("Application identity is not set."); }
		}

		public Uri ActivationUri { get; private set; }

		public Uri UpdateLocation { get; private set; }
	}

	/// <summary>The program has no ClickOnce deployment.</summary>
	public class InvalidDeploymentException : SystemException
	{
		public InvalidDeploymentException(string message) : base(message)
		{
		}
	}
}
