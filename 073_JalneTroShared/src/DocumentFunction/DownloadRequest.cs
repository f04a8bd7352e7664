/*
 * A WCF message contract whose body holds only the document function id.
 */
using System;
using System.ServiceModel;

namespace JalneTro.Shared.DocumentFunction
{
	[MessageContract]
	public class DownloadRequest
	{
		[MessageBodyMember]
		public Guid DocumentFunctionId;
	}
}
