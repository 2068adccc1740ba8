/*
 * Holds the completion flag, success flag, response code and message of one operation.
 */
using UnityEngine;

public class GALBELIAOperation
{
	public bool isDone;
	public bool success;

	public int responseCode;

	public string resultMessage;
}
