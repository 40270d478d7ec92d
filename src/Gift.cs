/*
 * Data record for one received gift: request id, sender id and name, gift name and sender Friend.
 */
using UnityEngine;

/**************
 Gift Class
**************/
public class Gift : MyNullable
{
	public string fullID;
	
	public string fromFBID;
	public string fromFBNAME;
	
	public string name;
	public string description;
	public Friend fromFriend;
	public bool received = false;
	
	public Gift()
	{
	}
}
