/*
 * Pairs a scanned Card with a system message as two settable properties.
 */
using System;
using System.Xml.Serialization;

namespace SELVARIA.Shared
{
	public sealed class Scan
	{
		#region Public Properties
		
		public Card Card
		{ get; set; }
		public String SystemMessage
		{ get; set; }

		#endregion
	}
}
