/*
 * Plain value record carrying a log entry's module, message, severity, category and error text.
 * Category and ErrorMessage never return null, because a null field reads as an empty string,
 * while Module and Message pass null through.
 */
using System;
using System.Diagnostics;

namespace SELVARIA.Shared
{
	public struct LogRecord
	{
		private string _message;
		private TraceEventType _severity;
		private string _category;
		private string _errorMessage;
		private string _module;

		#region Public Properties

		public string Module
		{
			get { return _module; }
			set { _module = value; }
		}
		public string Message
		{
			get { return _message; }
			set { _message = value; }
		}
		public TraceEventType Severity
		{
			get { return _severity; }
			set { _severity = value; }
		}
		public string Category
		{
			get { return _category ?? String.Empty; }
			set { _category = value; }
		}
		public string ErrorMessage
		{
			get { return _errorMessage ?? String.Empty; }
			set { _errorMessage = value; }
		}

		#endregion
	}
}
