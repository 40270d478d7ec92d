/*
 * Store item record; IdForStore appends name and id to a fixed prefix, so name "lives" and id 3
 * end in "lives3".
 */
using Prime31;


public class Extra
{
	public string title;
	public string description;
	public string name;
	public int id;
	public int value;
	public float price;
	public GoogleSkuInfo storeProduct = null;
	
	public string IdForStore{get{return "com.norsalin.safariescape."+name+id;}}
}
