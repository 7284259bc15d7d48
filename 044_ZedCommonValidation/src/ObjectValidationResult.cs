/*
 * Combines child results into one verdict that starts valid and can only turn invalid, either when
 * a failing result is added or when a null object is flagged.
 */
using System.Collections.Generic;

namespace ZedCommon.Validation
{
	public class ObjectValidationResult : IValidationResult
	{
		private readonly IList<IValidationResult> propertyResults = new List<IValidationResult>();

		private bool hasNullObject;
		private bool isValid;

		public ObjectValidationResult()
		{
			isValid = true;
		}

		public bool HasNullObject
		{
			get { return hasNullObject; }
			// Setting false afterwards clears the flag but leaves isValid false.
			set
			{
				if (value)
				{
					isValid = false;
				}

				hasNullObject = value;
			}
		}

		public bool IsValid { get { return isValid; } }

		public void AddValidationResult(IValidationResult result)
		{
			if (result.IsValid == false)
			{
				isValid = false;
			}

			propertyResults.Add(result);
		}

		public IList<IValidationResult> ValidationResults { get { return propertyResults; } }
	}
}
