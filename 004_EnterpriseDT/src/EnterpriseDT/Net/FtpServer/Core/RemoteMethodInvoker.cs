using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Soap;

using EnterpriseDT.Net;
using EnterpriseDT.Net.Ftp;

using EnterpriseDT.Util.Debug;

using SoapMessages;

namespace EnterpriseDT.Net.FtpServer.Core
{
	public class RemoteMethodInvoker
	{
		private static Logger log = Logger.GetLogger("RemoteMethodInvoker");

		/// <summary>
		/// Text based invocation
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static object InvokeByText(SecureFTPConnection ftp, string plugInName, string methodName, params object[] methodArguments)
		{
			log.Debug("Remote method invocation: {0}.{1}", plugInName, methodName);

			string result = null;

			// convert all the arguments to strings
			List<string> strArguments = new List<string>();
			foreach (object arg in methodArguments)
				if (arg == null)
					strArguments.Add(null);
				else
					strArguments.Add(arg.ToString());

			// Invoke the identified command
			result = ftp.InvokeAdminCommand("\"" + plugInName + "." + methodName + "\"", strArguments.ToArray());

			return result;
		}

		/// <summary>
		/// SOAP based invocation
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static object InvokeBySOAP(SecureFTPConnection ftp, Type plugInInterface, string plugInName, string methodName, params object[] methodArguments)
		{
			log.Debug("Remote method invocation: {0}.{1}", plugInName, methodName);
			MethodInfo methodInfo = plugInInterface.GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance);
			if (methodInfo == null)
			{	
				throw new MissingMethodException(plugInName, methodName);
			}

			// Serialized method invocation using SOAP format
			System.IO.MemoryStream resultStream = null;
			// Serialize the raw call into SOAP format
			SoapCommandMessage m = new SoapCommandMessage(plugInName, methodInfo, methodArguments);
			SoapFormatter bf = new SoapFormatter();
			bf.SurrogateSelector = DateTimeSurrogate.CreateSelector();
			// The reply comes from the network: as on the server's side, only the low level of
			// types is deserialized.
			bf.FilterLevel = TypeFilterLevel.Low;
			string result = "";			
			using (resultStream = new MemoryStream())
			{
				bf.Serialize(resultStream, m);
				// Encode the result in Base64 to allow it to be used with
				// text based remote administration invocation
				string s64 = Convert.ToBase64String(resultStream.GetBuffer(), 0, (int)resultStream.Length);
				// Invoke the identified command
				result = ftp.InvokeAdminCommand("SOAP64", s64);
			}
			// Return result is encoded in Base64 and so we need to decode it
			byte[] b64 = Convert.FromBase64String(result);
			System.IO.MemoryStream tempStream = new System.IO.MemoryStream(b64);
			SoapCommandMessage temp = new SoapCommandMessage();
			bf.TopObject = temp;
			object resultObject = bf.Deserialize(tempStream);
			if (resultObject is SoapCommandMessage)
			{
				// Extract the return value
				resultObject = temp.ParamValues != null
					&& temp.ParamValues.Length > 0 ? (temp.ParamValues)[0] : null;
			}
			else if (resultObject is SoapFault)
			{
				// Extract the exception
				SoapFault fault = (SoapFault) resultObject;
				if (fault.Detail is Exception)
				{
					throw (Exception) fault.Detail;
				}
				Exception e = new RemoteSoapException( fault ); 
				try
				{
					ServerFault sf = (ServerFault) fault.Detail;
					Type x = Type.GetType(sf.ExceptionType);
					if (x != null)
					{
						e = (Exception) Activator.CreateInstance(x, new object[] {sf.ExceptionMessage});
					}
				}
				catch (Exception ex)
				{
					// Failed to instantiate the original exception, so log the cause
					log.Error(ex);
				}
				// Throw an exception on the client, to simulate the server side
				// exception on the client
				throw e;
			}
			return resultObject;
		}

	}
}
