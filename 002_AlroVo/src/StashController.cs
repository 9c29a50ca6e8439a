/*
 * Shows the player's freemium, premium and grenade counts as text. Start copies the counts from
 * DataManager and draws them. Update then compares them with DataManager each frame. Freemium and
 * premium move toward the real value in growing steps so the number appears to count up or down.
 * Grenades jump straight to the new value.
 */
using UnityEngine;

public class StashController : MonoBehaviour 
{
	[SerializeField] private TextMesh _freemiumText;
    [SerializeField] private TextMesh _premiumText;
    [SerializeField] private TextMesh _grenadeText;

    private int _currentPremium;
    private int _currentFreemium;
    private int _currentGrenade;

    private void Start()
    {
        if (DataManager.Instance != null)
        {
            _currentFreemium = DataManager.Instance.Freemium;
            _currentPremium = DataManager.Instance.Premium;
            _currentGrenade = DataManager.Instance.ConsumableGrenade;
        }

        UpdateText();
    }

	private void UpdateText()
	{
        // A zero or negative value uses plain ToString. Under the custom "#" pattern, zero would
        // format as an empty string.
        if (_currentFreemium > 0)
        {
            _freemiumText.text = string.Format("{0:#,###,###.##}", _currentFreemium);
        }
        else
        {
            _freemiumText.text = _currentFreemium.ToString();
        }


        if (_currentPremium > 0)
        {
            _premiumText.text = string.Format("{0:#,###,###.##}", _currentPremium);
        }
        else
        {
            _premiumText.text = _currentPremium.ToString();
        }

        if (_grenadeText != null)
        {
            _grenadeText.text = _currentGrenade.ToString();
        }
	}

	private void Update()
	{
		var shouldUpdateText = false;

		if (_currentPremium != DataManager.Instance.Premium)
		{
			shouldUpdateText = true;
			// Step toward the real value instead of copying it, so a large change animates over
			// several frames.
			_currentPremium += GetChangeAmount(DataManager.Instance.Premium, _currentPremium);
		}

		if (_currentFreemium != DataManager.Instance.Freemium)
		{
			shouldUpdateText = true;
			_currentFreemium += GetChangeAmount(DataManager.Instance.Freemium, _currentFreemium);
		}

        if (_currentGrenade != DataManager.Instance.ConsumableGrenade)
        {
            shouldUpdateText = true;
            _currentGrenade = DataManager.Instance.ConsumableGrenade;
        }

		if (shouldUpdateText)
		{
			UpdateText();
		}
	}

	/// <summary>
	/// Starts from a step of 1, then adds 10, 100 and so on while each step is at most a fifth of
	/// what remains. The result never passes the target. For example, going from 0 to 1000 moves to
	/// 1, then 11, then 111, and stops because 1000 &gt; 988/5, so this frame moves 111.
	/// </summary>
	private int GetChangeAmount(int actualCurrency, int currentCurrency)
	{
		int newCurrency = currentCurrency;
		bool isDecreasing = currentCurrency > actualCurrency;

		int amount = 1;
		newCurrency += isDecreasing ? (-amount) : (amount);

		//Bump up the amount if that amount is less than 1/5 the difference
		while (true)
		{
			int currencyDif = Mathf.Abs(actualCurrency - newCurrency);
			amount = amount * 10;
			if (amount <= (currencyDif / 5))
			{
				newCurrency += (isDecreasing ? (-amount) : (amount));
			}
			else
			{
				break;
			}
		}
		return newCurrency - currentCurrency;
	}
}
