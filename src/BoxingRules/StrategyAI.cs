using UnityEngine;
using System;
using System.Collections.Generic;

namespace BoxingRules
{
	public class StrategyAI
	{
		private List<AIParams>	aiParams;

		public StrategyAI()
		{
		}

		public void FromCSV(string data)
		{
			CSVImporter csv = new CSVImporter(data, false, false);
			aiParams = csv.Parse<BoxingRules.AIParams>();
		}

		public AIParams GetAIParams(int level)
		{
			// params are ordered by level differences
			// from level1-level0, level2-level0,...
			if(level >= aiParams.Count)
				level = aiParams.Count - 1;   // largest min difference
			else if(level >= 1)
			 	level--;
			else level = 0;
			return aiParams[level];
		}
	}
}
