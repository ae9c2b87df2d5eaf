/*
 * Sets and reads the proxy stored in DownloadManager.Proxy.WebProxy, which applies wherever that
 * static property is used.
 */
using System;

using System.Web;
using System.Web.UI;
using System.Xml.Serialization;
using DownloadManager;
using Interfaces.Applications;
using Interfaces.Applications.Objects;
using RepositoryController.Objects;
using Utilities.PDK;
using System.Net;

namespace RepositoryController.Commands
{
	class SetProxy : ICommand
	{
		IWebProxy m_webProxy;

		public SetProxy(IWebProxy proxy)
		{
			m_webProxy = proxy;
		}

		public IStatus Execute()
		{
			DownloadManager.Proxy.WebProxy = m_webProxy;

			return new CommandStatus(eStatus.Success);
		}
	}

	/// <summary>
	/// Reads the proxy in the constructor, not in Execute; a read failure is kept as a Failure
	/// status with the exception message, which Execute then returns.
	/// </summary>
	class GetProxy : ICommand
	{
		CommandStatus m_result ;
		public GetProxy(ref IWebProxy proxy)
		{
			m_result = new CommandStatus(eStatus.Success, "");
			try
			{
				proxy = DownloadManager.Proxy.WebProxy;
			}
			catch (Exception ee)
			{
				m_result = new CommandStatus(eStatus.Failure, ee.Message);
			}
		}

		public IStatus Execute()
		{
			return m_result;
		}
	}
}
