using EVDAFEN.JSON;

namespace EVDAFEN
{
	/// <summary>
	/// Moves named values between fields and a JSON object, one way or the other: Decode reads the
	/// members that are present into the fields, Encode writes the fields into the object.
	/// </summary>
	public class SimpleJSerializer
	{
		public enum SerializationMode
		{
			Encode,
			Decode,
		}

		public SerializationMode Mode { get; private set; }

		public JValue Object { get; private set; }

		public SimpleJSerializer(JValue pObject, SerializationMode pMode)
		{
			Object = pObject;
			Mode = pMode;
		}

		public SimpleJSerializer Serialize(string pKey, ref int pValue)
		{
			JValue member = Object[pKey];
			if (Mode == SerializationMode.Encode) Object[pKey] = pValue;
			else if (member != null && !member.IsNull) pValue = (int)member;
			return this;
		}

		public SimpleJSerializer Serialize(string pKey, ref string pValue)
		{
			JValue member = Object[pKey];
			if (Mode == SerializationMode.Encode) Object[pKey] = pValue;
			else if (member != null) pValue = (string)member;
			return this;
		}

		public SimpleJSerializer Serialize(string pKey, ref bool pValue)
		{
			JValue member = Object[pKey];
			if (Mode == SerializationMode.Encode) Object[pKey] = pValue;
			else if (member != null && !member.IsNull) pValue = (bool)member;
			return this;
		}
	}
}
