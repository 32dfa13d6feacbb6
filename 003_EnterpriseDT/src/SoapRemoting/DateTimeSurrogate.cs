using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace SoapMessages
{
	/// <summary>
	/// Reads the DateTime fields of the objects in SOAP messages (the admin API's session, ban and
	/// certificate details). Mono's SOAP reader parses such a field itself and then completes the
	/// value as an ISerializable with no serialization info, which fails; with this surrogate the
	/// parsed value is kept.
	/// </summary>
	internal class DateTimeSurrogate : ISerializationSurrogate
	{
		/// <summary>
		/// A selector with this surrogate for DateTime, for a formatter that reads SOAP messages.
		/// </summary>
		internal static ISurrogateSelector CreateSelector()
		{
			SurrogateSelector selector = new SurrogateSelector();
			selector.AddSurrogate(typeof(DateTime), new StreamingContext(StreamingContextStates.All), new DateTimeSurrogate());
			return selector;
		}

		public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
		{
			((ISerializable)obj).GetObjectData(info, context);
		}

		public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
		{
			if (info == null)
				return obj;
			ConstructorInfo constructor = typeof(DateTime).GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null,
				new Type[] { typeof(SerializationInfo), typeof(StreamingContext) }, null);
			return constructor.Invoke(new object[] { info, context });
		}
	}
}
