/*
 * Data record for one map location: id, name, description, z value, cash and coin prizes, and open
 * state.
 */
using Amf;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

public class Location : MyNullable
{
	public int id;
	
	public string name;
	
	public string description;
	
	public int zvalue;
	
	public int cashPrize;
	public int coinPrize;
	
	public bool isOpen;
	
	public Location()
	{
	}
}
