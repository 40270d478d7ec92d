/*
 * A task runs through Execute and reports back through complete or fail events, which pass the
 * task itself.
 */
using UnityEngine;
public delegate void OnTaskDelegate(ITask task);

public interface ITask 
{
	event OnTaskDelegate complete;
	event OnTaskDelegate fail;
	
	void Execute();
}
