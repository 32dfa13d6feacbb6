/*
 * Pairs a string label with an arbitrary object tag; ToString returns only the label.
 */
using System.Security.Cryptography.X509Certificates;

namespace TaggedValues
{
	internal class LabeledValue
	{
		string label_;
		object tag_;
	
		public LabeledValue(string label,object tag)
		{
			label_ = label;
			tag_ = tag;
		}
		public LabeledValue(string label) 
		{
			label_ = label;
			tag_ = null;
		}
		public LabeledValue() 
		{
			label_ = null;
			tag_ = null;
		}
	
		public string GetLabel()
		{
			return label_;
		}

		public void SetLabel(string label)
		{
			label_ = label;
		}

		public object GetTag()
		{
			return tag_;
		}

		public void SetTag(object tag)
		{
			tag_ = tag;
		}

		/// <summary>
		/// Returns null after the parameterless constructor, and the tag never appears in the text.
		/// </summary>
		public override string ToString()
		{
			return label_;
		}
	}
}
