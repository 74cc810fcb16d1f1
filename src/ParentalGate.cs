/*
 * Parental gate that asks an addition question. The correct sum goes into a list, followed by one
 * distinct decoy for each extra answer slot, and the list is shuffled into AnswersText order. A
 * correct pick runs the stored ParentalGateAction; a wrong pick asks a new question.
 */
using UnityEngine;

using System.Collections.Generic;

using UnityEngine.UI;


public class ParentalGate : MonoBehaviour {
	public int minAnswer = 5;
	public int maxAnswer = 20;
	public Text[] AnswersText;
	public Text QuestionText;


	private int answer;
	private List<int> answers;
	private ParentalGateAction gateAction;

	public void SetGateAction (ParentalGateAction action) {
		gateAction = action;
	
		GenerateQuestion ();
	}
	

	
	public void AnswerQuestion(int answerID)
	{
		// answerID is a slot index into the shuffled list, which matches the order of AnswersText.
		if (answer == answers [answerID]) {
				MonoSingleton<GameSettings>.Instance.PlayUIClick();
				gateAction.PerformAction ();
		} else{
			MonoSingleton<GameSettings>.Instance.PlayUIClickLow();
			GenerateQuestion ();
		}
	}
	
	private void GenerateQuestion()
	{
		// Random.Range on ints excludes the upper bound, so the +1 makes maxAnswer reachable: with
		// defaults, the answer lies from 5 to 20.
		answer = Random.Range (minAnswer, maxAnswer + 1);
		
		// firstTerm lies from 1 to answer - 1, so both terms are at least 1; e.g. answer 12 gives 7
		// + 5.
		int firstTerm = Random.Range (1, answer);
		int secondTerm = answer - firstTerm;
		
		QuestionText.text = firstTerm + " + " + secondTerm + " = ?";
		
		answers = new List<int> ();
		answers.Add (answer);
		
		for(int i = 0; i < AnswersText.Length - 1; i++)
		{
			while(true)
			{
				// Decoys lie from minAnswer to maxAnswer - 1. This loop needs at least
				// AnswersText.Length - 1 such values other than the answer to finish.
				int decoyAnswer = Random.Range (minAnswer, maxAnswer);
				if(!answers.Contains(decoyAnswer))
				{
					answers.Add(decoyAnswer);
					break;
				}
				
			}
		}
		
		ShuffleAnswers (ref answers);
		
		for(int i = 0; i < AnswersText.Length; i++)
		{
			AnswersText[i].text = answers[i].ToString ();
		}
	}
	
	/// <summary>
	/// Fisher–Yates shuffle: each pass swaps slot n with a random slot from 0 to n, so every order
	/// is equally likely.
	/// </summary>
	private void ShuffleAnswers(ref List<int> answers)
	{
		int n = answers.Count;
		while (n > 1) {
			n--;
			int k = Random.Range(0, n + 1);
			int value = answers [k];
			answers [k] = answers [n];
			answers [n] = value;
		}
	}
	
}
