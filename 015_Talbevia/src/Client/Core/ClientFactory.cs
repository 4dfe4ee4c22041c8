/*
 * Signature for building a WCF client from an endpoint URL and configuration name.
 */
using System;
using System.ServiceModel;

namespace TalbeVia.Client.Core
{
	public delegate ICommunicationObject ClientFactory(Uri endPointUrl, string configurationName);
}
