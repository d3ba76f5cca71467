using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Alphanalyze
{
    /// <summary>
    /// The word list of a language, with how often each letter occurs in it.
    /// </summary>
    public class LexIndex
    {
        private readonly HashSet<string> _words = new HashSet<string>();
        private readonly List<string> _wordList = new List<string>();
        private readonly Dictionary<char, int> _letterCounts = new Dictionary<char, int>();
        private int _letterTotal;
        private int _commonestCount;

        /// <summary>
        /// Reads a word list resource: one uppercase word a line.
        /// </summary>
        public void LoadResource(string name)
        {
            foreach (string line in Resources.Load<TextAsset>(name).text.Split('\n'))
            {
                string word = line.Trim().ToUpperInvariant();
                if (word.Length == 0 || !_words.Add(word))
                    continue;
                _wordList.Add(word);
                foreach (char c in word)
                {
                    int count;
                    _letterCounts.TryGetValue(c, out count);
                    _letterCounts[c] = count + 1;
                    _commonestCount = Math.Max(_commonestCount, count + 1);
                    _letterTotal++;
                }
            }
        }

        public bool IsAWord(string word)
        {
            return _words.Contains(word.ToUpperInvariant());
        }

        /// <summary>
        /// A letter drawn with the weight of how often it occurs in the list.
        /// </summary>
        public char RandomLetter()
        {
            int pick = UnityEngine.Random.Range(0, _letterTotal);
            foreach (var pair in _letterCounts)
            {
                pick -= pair.Value;
                if (pick < 0)
                    return pair.Key;
            }
            return 'E';
        }

        /// <summary>
        /// Rarer letters score more: the commonest letter's count over this one's, from 1 to 10.
        /// Example: a letter five times rarer than the commonest scores 5.
        /// </summary>
        public int LetterScore(char c)
        {
            int count;
            _letterCounts.TryGetValue(char.ToUpperInvariant(c), out count);
            if (count == 0)
                return 10;
            return Math.Min(10, (int)Math.Round((double)_commonestCount / count));
        }

        /// <summary>
        /// Letters that spell whole words of the list: up to maxWords random words of minLength to
        /// maxLength letters, each reusing the letters already in the pool, as long as the pool stays
        /// within maxLetters; then randomLetters random ones, within the same bound.
        /// </summary>
        public string CombineWordsIntoLetters(int maxLetters, int maxWords, int minLength, int maxLength, int randomLetters)
        {
            var candidates = _wordList.Where(w => w.Length >= minLength && w.Length <= maxLength).ToList();
            string pool = string.Empty;
            for (int i = 0; i < maxWords && candidates.Count > 0; i++)
            {
                string unused = pool;
                string missing = string.Empty;
                foreach (char c in candidates[UnityEngine.Random.Range(0, candidates.Count)])
                {
                    int index = unused.IndexOf(c);
                    if (index >= 0)
                        unused = unused.Remove(index, 1);
                    else
                        missing += c;
                }
                if (pool.Length + missing.Length <= maxLetters)
                    pool += missing;
            }
            for (int i = 0; i < randomLetters && pool.Length < maxLetters; i++)
                pool += RandomLetter();
            return pool;
        }
    }
}
