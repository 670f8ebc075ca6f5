using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Zenvodor.CrazyDrivingBase.Domain
{
	/// <summary>
	/// A named tuning set of a car. Sets are the same set when their UniqueId matches, so a
	/// rebuilt set saved under an old id replaces the stored one ("0" is the built-in default).
	/// </summary>
	public class TuningConfiguration
	{
		#region Properties

		public string UniqueId { get; set; }

		public string Name { get; set; }

		public List<TuningValue> Values { get; set; }

		public DateTime LastUpdateTime { get; set; }

		#endregion

		#region Equality

		public override bool Equals(object obj)
		{
			var other = obj as TuningConfiguration;
			return other != null && other.UniqueId == this.UniqueId;
		}

		public override int GetHashCode()
		{
			return this.UniqueId == null ? 0 : this.UniqueId.GetHashCode();
		}

		#endregion
	}

	/// <summary>
	/// One setting of a tuning set. Only code, category and value are kept; name and range come
	/// from TuningHelper.GetTuningConfig. Values are the same setting when their codes match.
	/// </summary>
	public class TuningValue
	{
		#region Properties

		public string CategoryCode { get; set; }

		public string Code { get; set; }

		[XmlIgnore]
		public string Name { get; set; }

		[XmlIgnore]
		public float MinValue { get; set; }

		[XmlIgnore]
		public float MaxValue { get; set; }

		public float Value { get; set; }

		#endregion

		#region Ctor

		public TuningValue()
		{
		}

		public TuningValue(string categoryCode, string code, string name, float minValue, float maxValue)
		{
			this.CategoryCode = categoryCode;
			this.Code = code;
			this.Name = name;
			this.MinValue = minValue;
			this.MaxValue = maxValue;
		}

		#endregion

		#region Equality

		public override bool Equals(object obj)
		{
			var other = obj as TuningValue;
			return other != null && other.Code == this.Code;
		}

		public override int GetHashCode()
		{
			return this.Code == null ? 0 : this.Code.GetHashCode();
		}

		#endregion
	}
}
