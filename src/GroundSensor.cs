public class GroundSensor
{
	// ground contact history.
	// data table[historyLength] for history. Indicates if undercarriage touched anything each timestep

	private static int historyLength = 50;
	private float[] colPoints = new float[historyLength];
	private int callsToShift = 2;

	public GroundSensor()
	{
	
	}

	public void init()
	{
		for (int i=0;i<historyLength;i++)
		{
			colPoints[i] = 0.0f;
		}
	}

	public void colided()
	{
		//	push everything up one from previous
		for (int i=1;i<historyLength;i++)
			colPoints[historyLength-i] = colPoints[historyLength-i-1];
		// flag this time as colision
		colPoints[0] = 1.0f;
		
		int count = 0;
		
		for (int i=0;i<historyLength;i++)
		{
			if (colPoints[i]==1.0f) count++;
		}
	}

	// find total count of collision points in the history;
	// every 20 calls shift the history on by one to represent time ticking on.
	public int test()
	{
		int count = 0;
		for (int i=0;i<historyLength;i++)
		{
			if (colPoints[i]==1.0f) count++;
		}
		callsToShift--;
		if (callsToShift==0)
		{
			callsToShift = 20;
			for (int i=1;i<historyLength;i++)
				colPoints[historyLength-i] = colPoints[historyLength-i-1];
			colPoints[0] = 0.0f;
		}
		return(count);
	}

}
