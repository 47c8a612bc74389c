/*
 * Compares an existing pump with the eco pump for one set of user inputs. getInputs stores price,
 * power and runtimes and picks the comparison pump whose P2 is nearest the input power. calcN then
 * writes per-row runtime, consumption and minimum-speed values into the eco pump's shared speed
 * table and proposes the speeds n1, n2 and n3. One table row is then selected as the working
 * point, either lazily or by stepping with next/previous. The daily, yearly, cost, noise and
 * payback figures are all read from that row, so getInputs must succeed before those getters are
 * called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EcoCalculation
{
	float inputPrice;
	float inputPower;
	float inputRuntimeHours;
	float inputRuntimeMonths;

	float rotationSpeed;

	float n1;
	float n2;
	float n3;

	float DAYS_PER_MONTH = 30.5f;
	float HOURS_PER_DAY = 24f;

	Dictionary<string,object> comparePump;
	Dictionary<string,object> ecoPowerAttributes;
	int ecoPowerAttributeTBLIndex;
	public EcoItemElement ecoPump;

	public float InputPrice { get { return inputPrice; } }
	public float InputPower { get { return inputPower; } }
	public float InputRuntimeHours { get { return inputRuntimeHours; } }
	public float InputRuntimeMonths { get { return inputRuntimeMonths; } }
	public float RotationSpeed { get { return rotationSpeed; } }
	public float N1 { get { return n1; } }
	public float N2 { get { return n2; } }
	public float N3 { get { return n3; } }

	public EcoCalculation(EcoItemElement e){
		inputPrice = inputPower = inputRuntimeHours = inputRuntimeMonths = 0;
		ecoPump = e;
	}


  public bool getInputs (float _inputPrice, float _inputPower, float _inputRuntimeHours, float _inputRuntimeMonths)
  {
	// A zero price rejects the whole input set and keeps the previous inputs and speeds.
	if (_inputPrice == 0) {
		return false;
	}

    inputPrice = _inputPrice;
    inputPower = _inputPower;
    inputRuntimeHours = _inputRuntimeHours;
    inputRuntimeMonths = _inputRuntimeMonths;

	getComparePump();
	// Without a comparison pump (no power entered yet, or an empty table) the input is refused.
	if (comparePump == null) {
		return false;
	}

	calcN ();

    return true;
  }

	private void calcN ()
  {
		if (ecoPump == null) {
			Debug.LogError ("Pump not set!");
			return;
		}

		n1 = 0;
    	n2 = 0;
    	n3 = 0;

    	// The target daily consumption is the comparison pump's daily kWh less 10 percent, rounded
    	// to two places; for example, 0.5 kWh gives 0.45.
    	float minP = (float)Math.Round (powerDayComparePump ()- powerDayComparePump()*0.1f, 2);
    	Dictionary<string, object> tmp = new Dictionary<string, object>();
    
        float nearestConsumptionDiff = -1;
		foreach (Dictionary<string,object> e in ecoPump.PowerAttributesTBL.List) {
			
			if(!e.ContainsKey ("Laufzeit pro Tag")){
				Debug.LogError (ecoPump.Id + " Laufzeit pro Tag NOT FOUND");
			}
			if(!e.ContainsKey ("Verbrauch pro Tag")){
				Debug.LogError (ecoPump.Id + " Verbrauch pro Tag NOT FOUND");
			}
			if(!e.ContainsKey ("Minimaldrehzahl")){
				Debug.LogError (ecoPump.Id + "Minimaldrehzahl NOT FOUND");
			}
			if(!e.ContainsKey ("Q")){
				Debug.LogError (ecoPump.Id + "Q NOT FOUND");
			}
			if(!comparePump.ContainsKey ("Q")){
				Debug.LogError (ecoPump.Id + "compPump Q NOT FOUND");
			}

			// Rows are edited in place, so later reads of this table see values for the current
			// inputs. Runtime scales with the flow ratio: 10 h with comparison Q 2 and row Q 4
			// gives 5 h, and with a row P1 of 0.08 that day uses 0.4.
			e ["Laufzeit pro Tag"] = (float)Math.Round(inputRuntimeHours * Convert.ToSingle (comparePump ["Q"]) / Convert.ToSingle (e ["Q"]), 2);
			e ["Verbrauch pro Tag"] = (float)Math.Round(Convert.ToSingle (e ["Laufzeit pro Tag"]) * Convert.ToSingle (e ["P1"]), 2);
      
			// A row that would need the whole day or more gets a Minimaldrehzahl of 0.
			// notEnoughPower relies on this for the last row.
			if (Convert.ToSingle (e ["Laufzeit pro Tag"]) < HOURS_PER_DAY) {	
				e ["Minimaldrehzahl"] = e ["n"];
			} else {
				e ["Minimaldrehzahl"] = 0;
			}

			// n1 takes the row's Minimaldrehzahl whenever n1 is not positive or is larger, so it
			// follows the lowest speed seen. A zero row sets n1 to 0, and the next row then
			// replaces it.
			if (n1 <= 0 || n1 > Convert.ToSingle (e ["Minimaldrehzahl"])) {
				n1 = Convert.ToSingle (e ["Minimaldrehzahl"]);
			}

			// n3 is the speed whose daily consumption lies nearest minP. The negative start value
			// makes the first row always win.
			if (Mathf.Abs (minP - Convert.ToSingle (e ["Verbrauch pro Tag"])) < nearestConsumptionDiff || nearestConsumptionDiff < 0) {
				nearestConsumptionDiff = Mathf.Abs (minP - Convert.ToSingle (e ["Verbrauch pro Tag"]));
				n3 = Convert.ToSingle(e ["n"]);
			}

			tmp = e;
		}

		// If no positive n3 was found, the last row's speed is used.
		if (n3 <= 0) {
			n3 = Convert.ToSingle(tmp["n"]);
		}

    	// Takes the midpoint of n1 and n3 and snaps it to a multiple of 10 using Math.Round's
    	// round-half-to-even. For example, n1 1000 and n3 2350 give 1675; 167.5 rounds to 168, so
    	// the result is 1680.
    	float n2suggestion = (n3 - n1) / 2 + n1;

		if (n2suggestion % 10 != 0) {
			n2suggestion = (float)Math.Round (n2suggestion/10d)*10;
		}

    	// Otherwise n2 is the table speed nearest the suggestion, and ties keep the earlier row.
    	if (n2suggestion < n1) {

			n2 = n1;
    	} else {
			
			float closest = 0f;
			foreach (Dictionary<string,object> e in ecoPump.PowerAttributesTBL.List) {
				
				if (Math.Abs (Convert.ToSingle(e ["n"]) - n2suggestion) < Math.Abs (closest - n2suggestion)) {
					closest = Convert.ToSingle(e["n"]);
				}

			}
			n2 = closest;
    	}

		// The proposed middle speed becomes the working speed. The selected row itself is changed
		// only by the setters below.
		rotationSpeed = n2;
    
	}

	/// <summary>
	/// Returns the daily kWh of the selected row, P1 times runtime. If no row is selected yet, the
	/// row nearest rotationSpeed is chosen first.
	/// </summary>
	private float powerDayEcoPump ()
	{
		if (ecoPump == null) {
			Debug.LogError ("Pump not set!");
		}
		if (comparePump == null) {
			Debug.LogError ("comparePump not set!");
			return 0;
		}
		if (ecoPowerAttributes == null) {
			setEcoPowerAttributesBySpeed (rotationSpeed);
		}

    	return (float)Math.Round ((double)Convert.ToSingle(ecoPowerAttributes ["P1"]) * Convert.ToSingle(ecoPowerAttributes ["Laufzeit pro Tag"]), 2);
	}

	/// <summary>
	/// Selects the row whose n is nearest speed, also competing against the row already selected.
	/// It snaps rotationSpeed to that row's n, and ties keep the current or earlier row.
	/// </summary>
	public void setEcoPowerAttributesBySpeed(float speed)
	{
		if (ecoPump == null) {
			Debug.LogError ("Pump not set!");
		}

		Dictionary<string,object> tmp;
		for (int i = 0; i < ecoPump.PowerAttributesTBL.List.Count; i++) {
			tmp = ecoPump.PowerAttributesTBL.List[i];

			if (ecoPowerAttributes == null || Math.Abs (Convert.ToSingle (tmp ["n"]) - speed) < Math.Abs(Convert.ToSingle (ecoPowerAttributes ["n"]) - speed)) {
				ecoPowerAttributes = tmp;
                ecoPowerAttributeTBLIndex = i;
				rotationSpeed = Convert.ToSingle (tmp ["n"]);
			}
		}

		string s = "";
		foreach (KeyValuePair<string,object> kvp in ecoPowerAttributes)
		{
			s += kvp.ToString();
		}
		Debug.LogWarning (ecoPump.Id + ": " + s);
	}

	private void setEcoPowerAttributesByIndex(int index)  
	{
		if (ecoPump == null) {
			Debug.LogError (ecoPump.Id + " Pump not set!");
		}
		// An index past the end is ignored, leaving the selection unchanged.
		if (index >= ecoPump.PowerAttributesTBL.List.Count) {
			return;
		}

			ecoPowerAttributes = ecoPump.PowerAttributesTBL.List[index];
            ecoPowerAttributeTBLIndex = index;
			rotationSpeed = Convert.ToSingle (ecoPowerAttributes ["n"]);

		string s = "";
		foreach (KeyValuePair<string,object> kvp in ecoPowerAttributes)
		{
			s += kvp.ToString();
		}
		Debug.LogWarning (ecoPump.Id + ": " + s);

	}


	/// <summary>
	/// Steps to the next row in table order and returns false at the last row.
	/// </summary>
	public bool nextNAsRotSpeed()
	{
		if (ecoPump == null) {
			Debug.LogError (ecoPump.Id + " Pump not set!");
		}

		if(ecoPowerAttributeTBLIndex >= ecoPump.PowerAttributesTBL.List.Count-1){
			Debug.LogError ("no higher N than " + rotationSpeed + " available!");
			return false;
		}

		setEcoPowerAttributesByIndex(ecoPowerAttributeTBLIndex + 1);

		return true;
	}


	public bool previousNAsRotSpeed()
    {
		if(ecoPowerAttributeTBLIndex <= 0){
			Debug.LogError ("no lower N than " + rotationSpeed + " available!");
			return false;
		}
		// Stepping down is also refused once the current row needs the full 24 hours.
		if (runningTimeDayEcoPump () >= HOURS_PER_DAY) {
			Debug.LogError ("runtime limit reached");
			return false;
		}

		setEcoPowerAttributesByIndex(ecoPowerAttributeTBLIndex - 1);

		return true;
    
	}

	public float powerYearEcoPump ()
	{
		// Multiplies by months times 30.5 days: 0.3 kWh a day over 12 months gives 0.3 × 366 =
		// 109.8 kWh.
		return powerDayEcoPump () * inputRuntimeMonths * DAYS_PER_MONTH;
	}

	public float moneyYearEcoPump ()
	{
		// The price is per kWh in hundredths of the currency unit, so 109.8 kWh at 30 gives 32.94.
		return (powerYearEcoPump () * inputPrice) / 100;
	}

	public float runningTimeDayEcoPump ()
	{
		if (ecoPowerAttributes == null) {
			setEcoPowerAttributesBySpeed (rotationSpeed);
		}
		// The runtime is capped at HOURS_PER_DAY, while the table row keeps its uncapped value.
		if (Convert.ToSingle (ecoPowerAttributes ["Laufzeit pro Tag"]) > HOURS_PER_DAY) {
			return HOURS_PER_DAY;
		}
		return Convert.ToSingle(ecoPowerAttributes ["Laufzeit pro Tag"]);
	}

  //bestehende Pumpe (Vergleich Verbrauch)
  	public float powerYearExistingPump ()
  	{
		return powerDayComparePump () * inputRuntimeMonths * DAYS_PER_MONTH;
  	}

  	public float moneyYearExistingPump ()
  	{
	   return (powerYearExistingPump() * inputPrice) / 100;
  	}
  

	private float powerDayComparePump ()
	{
		if (comparePump == null) {
			getComparePump ();
		}

		// Uses the entered runtime directly, with the P1 of the chosen comparison row.
		return Convert.ToSingle(comparePump["P1"]) * inputRuntimeHours;
	}

	private void getComparePump ()
	{
		if (ecoPump == null) {
			Debug.LogError ("Pump not set!");
		}
		if (inputPower == 0) {
			Debug.LogError ("inputPower not set!");
		}

		if ( inputPower == 0 || ecoPump == null) {
			return;
		}


		// Picks the comparison row whose P2 is nearest the input power, and the first row wins
		// ties. Zero power or no pump returns earlier and keeps any previous choice. An empty
		// table leaves comparePump null.
		comparePump = null;
		Dictionary<string,object> tmp;
		float vorschlag;

		for (int i = 0; i < ecoPump.ComparePumpsTBL.List.Count; i++) {
			
			tmp = ecoPump.ComparePumpsTBL.List[i];

			foreach (KeyValuePair<string,object> kvp in tmp)
			{
				Debug.LogWarning ("tmpPump key: " + kvp.Key);
			}

			if(!tmp.ContainsKey ("P2")){
				Debug.LogError (ecoPump.Id + "compPump P2 NOT FOUND");
			}

			vorschlag = Convert.ToSingle(tmp ["P2"]);

			if (comparePump == null || Math.Abs (vorschlag - inputPower) < Math.Abs (Convert.ToSingle(comparePump["P2"]) - inputPower)) {
				comparePump = tmp;
			}

		}

	}

	public float getNoise()
	{
		if (ecoPowerAttributes == null) {
			setEcoPowerAttributesBySpeed (rotationSpeed);
		}
		// Returns the Lp value of the currently selected speed row.
		return Convert.ToSingle (ecoPowerAttributes ["Lp"]);
	}
  
	public float getPayback ()
  	{
		if (ecoPump == null) {
			Debug.LogError ("Pump not set!");
		}

		// Divides the purchase price from the first general-info row by the yearly savings. For
		// example, 200 at savings of 40 minus 15 gives 8. Zero savings gives infinity, and higher
		// eco costs give a negative result.
		return Convert.ToSingle (ecoPump.GeneralInfoTBL.List [0] ["Kaufpreis"]) / (moneyYearExistingPump () - moneyYearEcoPump ());
  	}
  
	public float getP1(){
		if (ecoPowerAttributes == null) {
			setEcoPowerAttributesBySpeed (rotationSpeed);
		}
		// Returns the selected row's P1 scaled by 1000.
		return Convert.ToSingle (ecoPowerAttributes ["P1"])*1000;
	}

	public bool notEnoughPower(){
			// A last row marked 0 by calcN could not cover the daily volume within 24 hours, so
			// this reports too little power.
			if(Convert.ToSingle (ecoPump.PowerAttributesTBL.List [ecoPump.PowerAttributesTBL.List.Count - 1] ["Minimaldrehzahl"]) <= 0){
				Debug.LogError ("NOT ENOUGH POWER");
				return true;
			}
			return false;
	}

}
