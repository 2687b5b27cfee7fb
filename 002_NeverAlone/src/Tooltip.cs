/*
 * Attribute that carries an editor tooltip string for a serialized field.
 */
using UnityEngine;

//Tooltip.cs
public class Tooltip : PropertyAttribute
{
	public string EditorTooltip;

	public Tooltip( string EditorTooltip )
	{
		this.EditorTooltip = EditorTooltip;
	}
}
