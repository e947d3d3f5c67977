/*
 * Keeps the player's coin balance as a lazily created singleton that loads from PlayerPrefs on
 * first access and writes back after each change. AddVirtualCurrency is the only path that changes
 * the balance: it clamps the result at zero, raises OnCurrencyChanged and then saves. Each save
 * stores an MD5 check value beside the balance. On load, a missing or mismatching check value
 * resets the balance to the initial 300.
 */
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class VirtualCurrencyManager
{
	private static VirtualCurrencyManager _Instance;

	public VirtualCurrencyManager.CurrencyChangedDelegate OnCurrencyChanged;

	private readonly string PREFKEY_TOTALCURRENCY = "TotCur";

	private int initialCurrency = 300;

	private int totalCurrency = 300;

	public static VirtualCurrencyManager Instance
	{
		get
		{
			if (VirtualCurrencyManager._Instance == null)
			{
				VirtualCurrencyManager._Instance = new VirtualCurrencyManager();
				VirtualCurrencyManager._Instance.ReadFromFile();
			}
			return VirtualCurrencyManager._Instance;
		}
	}

	public int TotalCurrency
	{
		get
		{
			return this.totalCurrency;
		}
	}

	public int InitialCurrency
	{
		get
		{
			return this.initialCurrency;
		}
	}

	public void AddVirtualCurrency(int howMany, bool saveToFile = true)
	{
		// A zero amount is ignored entirely: no event fires and nothing is saved.
		if (howMany != 0)
		{
			this.totalCurrency += howMany;
			// Negative amounts spend coins, and the balance floors at zero. For example, 50 +
			// (-80) gives 0, not -30.
			if (this.totalCurrency < 0)
			{
				this.totalCurrency = 0;
			}
			if (this.OnCurrencyChanged != null)
			{
				this.OnCurrencyChanged();
			}
			// Passing false skips the write, and the stored check value is only refreshed when
			// saving.
			if (saveToFile)
			{
				this.SaveToFile();
			}
		}
	}

	public bool CanBuyThisItem(int itemPrice)
	{
		return itemPrice <= this.totalCurrency;
	}

	private void ReadFromFile()
	{
		this.totalCurrency = PlayerPrefs.GetInt(this.PREFKEY_TOTALCURRENCY, this.initialCurrency);
		string storedHash = PlayerPrefs.GetString(this.PREFKEY_TOTALCURRENCY + "_SC", string.Empty);
		// With no check value stored, the stored integer is discarded in favour of the initial
		// amount.
		bool flag = string.IsNullOrEmpty(storedHash);
		if (flag)
		{
			this.totalCurrency = this.initialCurrency;
		}
		else
		{
			using (MD5 md5 = MD5.Create())
			{
				// The check value is the hex MD5 of the decimal balance followed by a fixed
				// suffix, so a balance edited without its check value is reset.
				bool flag2 = storedHash != this.GetMd5Hash(md5, this.totalCurrency.ToString() + "CURRENCY_SALT_PLACEHOLDER");
				if (flag2)
				{
					this.totalCurrency = this.initialCurrency;
				}
			}
		}
	}

	private void SaveToFile()
	{
		PlayerPrefs.SetInt(this.PREFKEY_TOTALCURRENCY, this.totalCurrency);
		using (MD5 md5 = MD5.Create())
		{
			PlayerPrefs.SetString(this.PREFKEY_TOTALCURRENCY + "_SC", this.GetMd5Hash(md5, this.totalCurrency.ToString() + "CURRENCY_SALT_PLACEHOLDER"));
		}
		PlayerPrefs.Save();
	}

	private string GetMd5Hash(MD5 md5Hash, string input)
	{
		byte[] array = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));
		StringBuilder stringBuilder = new StringBuilder();
		for (int i = 0; i < array.Length; i++)
		{
			// Each byte becomes two lowercase hex digits, which gives a 32-character string.
			stringBuilder.Append(array[i].ToString("x2"));
		}
		return stringBuilder.ToString();
	}

	public delegate void CurrencyChangedDelegate();
}
