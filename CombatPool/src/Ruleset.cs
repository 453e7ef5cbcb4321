using System;

namespace CombatPool
{
	public class Ruleset
	{
		[Serializable]
		public class InvalidRulesetException : Exception
		{
			public InvalidRulesetException ()
			{
			}
			
			public InvalidRulesetException (string message) : base (message)
			{
			}
			
			public InvalidRulesetException (string message, Exception inner) : base (message, inner)
			{
			}
		}
		
		public bool BlackCanBeAI, BlackCanBeAPlayer;
		
		/// <summary>
		/// The number of balls in play.  Plus the black ball if BlackCanBeAI.
		/// </summary>
		public byte BallsInPlay;
		
		/// <summary>
		/// The number of balls per team.  This does not include "expandable" balls.
		/// </summary>
		public byte BallsPerTeam;
		
		/// <summary>
		/// The number of total players per team.  Each level above the balls-per-team makes 
		/// the AI width one lower.  
		/// If AIPerTeam >= BallsPerTeam, the BallPerTeam + 1 players are the lowest level of AI.  
		/// You may expand the AIPerTeam over BallsInPlay, even.  
		/// </summary>
		public byte AIPerTeam;
		
		public byte EliminationMinutes, 
			EliminationSeconds;
		
		/// <summary>
		/// Ball counts must be 1 to 7, AI count 0 to 7, and each elimination time part 0 to 59;
		/// byte fields can never be negative.
		/// </summary>
		public void Verify ()
		{
			if (!(this.BallsInPlay >= 1 && this.BallsInPlay <= 7))
				throw new InvalidRulesetException ("The number of balls in play is out of range.");
			
			if (!(this.BallsPerTeam >= 1 && this.BallsPerTeam <= 7))
				throw new InvalidRulesetException ("The number of balls per team is out of range.");
			
			if (!(this.AIPerTeam >= 0 && this.AIPerTeam <= 7))
				throw new InvalidRulesetException ("The AI players per team is out of range.");
			
			if (!(this.EliminationSeconds >= 0 && this.EliminationSeconds <= 59))
				throw new InvalidRulesetException ("The time until elimination (seconds) is out of range.");
			
			if (!(this.EliminationMinutes >= 0 && this.EliminationMinutes <= 59))
				throw new InvalidRulesetException ("The time until elimination (minutes) is out of range.");
			
		}
		
		/// <summary>
		/// The defaults are 3 balls in play, 7 per team, 3 AI, a 5:00 elimination, and black
		/// allowed as AI but not as a player.
		/// </summary>
		public Ruleset () : this (3, 7, 3, 5, 0, true, false)
		{
			// Implicit Defaults
		}
		
		public Ruleset (byte ballsInPlay, byte ballsPerTeam, byte aIPerTeam, byte eliminationMinutes, byte eliminationSeconds, bool blackCanBeAI, bool blackCanBeAPlayer)
		{
			this.BallsInPlay 		= ballsInPlay;
			this.BallsPerTeam 		= ballsPerTeam;
			this.AIPerTeam 			= aIPerTeam;
			
			this.EliminationMinutes = eliminationMinutes;
			this.EliminationSeconds = eliminationSeconds;
			
			this.BlackCanBeAI 		= blackCanBeAI;
			this.BlackCanBeAPlayer 	= blackCanBeAPlayer;
			
			// Out-of-range arguments throw here, so a constructed Ruleset always passes Verify.
			this.Verify ();
		}
	}
}
