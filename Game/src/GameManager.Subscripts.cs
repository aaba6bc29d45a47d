using UnityEngine;

public partial class GameManager
{
	/// <summary>
	/// Turns the digits of a formula into subscript digits, so "H2O" gives "H₂O". Subscript
	/// digits are left as they are, so converting twice changes nothing.
	/// </summary>
	public virtual string SubscriptCompoundNumbers (string compound)
	{
		char[] result = compound.ToCharArray();
		for(int i = 0; i < result.Length; i++)
		{
			if(result[i] >= '0' && result[i] <= '9')
				result[i] = (char)('\u2080' + (result[i] - '0'));
		}
		return new string(result);
	}
}
