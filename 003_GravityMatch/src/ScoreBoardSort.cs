/*
 * Holds one player's score, deaths and time alive, keyed by player index, as a single value for
 * ordering scoreboard rows.
 */
using System;

namespace GravityMatch
{
    struct ScoreBoardSort
    {
        public int PlayerIndex;
        public int Score;
        public int Deaths;
        public int TimeAlive;

        public ScoreBoardSort(int Index, int Score, int Deaths, int TimeAlive)
        {
            this.Score = Score;
            this.PlayerIndex = Index;
            this.TimeAlive = TimeAlive;
            this.Deaths = Deaths;
        }
    }
}
