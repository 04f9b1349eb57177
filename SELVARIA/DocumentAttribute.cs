/*
 * An attribute without members; applying it adds only its presence.
 */
using System;

namespace SELVARIA
{
	public class DocumentAttribute : Attribute
	{
	}
}
