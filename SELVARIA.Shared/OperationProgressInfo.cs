/*
 * Mutable value describing progress as a message, a maximum operation count and the current
 * operation number. Empty and Ready are shared 0-of-0 instances, and Ready uses the Ready resource
 * text.
 */
using System;

namespace SELVARIA.Shared
{
	public struct OperationProgressInfo
	{
		public static readonly OperationProgressInfo Empty
			= new OperationProgressInfo(String.Empty, 0, 0);
		public static readonly OperationProgressInfo Ready
			= new OperationProgressInfo(SELVARIA.Shared.Properties.Resources.Ready, 0, 0);

		private string _message;
		private int _maxOperationsCount;
		private int _currentOperationNumber;

		public string Message
		{
			get { return _message; }
			set { _message = value; }
		}
		public int MaxOperationsCount
		{
			get { return _maxOperationsCount; }
			set { _maxOperationsCount = value; }
		}
		public int CurrentOperationNumber
		{
			get { return _currentOperationNumber; }
			set { _currentOperationNumber = value; }
		}

		public OperationProgressInfo(string message)
			: this(message, 0, 0)
		{
		}
		public OperationProgressInfo(string message, int maxCount, int currentNumber)
		{
			_maxOperationsCount = maxCount;
			_message = message;
			_currentOperationNumber = currentNumber;
		}
		public static OperationProgressInfo CreateMarque(string message)
		{
			// Pairs a maximum of 1 with a current number of -1, a combination that Empty, Ready
			// and the one-argument constructor never produce.
			return new OperationProgressInfo(message, 1, -1);
		}
	}
}
