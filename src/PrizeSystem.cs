/*
 * Keeps three static pools of prize codes not yet owned: book, people and culture. initPrizeSystem
 * fills them from DBHandler and removes each code UserDBHandler reports as owned. getRandomPrize
 * draws from them; before initPrizeSystem runs, the pools are empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrizeSystem {

		static List<string> m_bookList = new List<string>();
		static List<string> m_peopleList = new List<string>();
		static List<string> m_cultureList = new List<string>();

		public static void initPrizeSystem(){
				m_bookList = DBHandler.getAllPrize ("book");
				m_peopleList = DBHandler.getAllPrize ("people");
				m_cultureList = DBHandler.getAllPrize ("culture");
				//获取我已经获得的宝物 已经获得的宝物从队列删除
				List<string> myPrize = UserDBHandler.queryUserPrize ();
				for (int i = 0; i < myPrize.Count; i++) {
						// An owned code is removed from the first type its text contains, checked
						// in book, people, culture order.
						if (myPrize [i].Contains ("book")) {
								m_bookList.Remove (myPrize [i]);
						} else if (myPrize [i].Contains ("people")) {
								m_peopleList.Remove (myPrize [i]);
						} else if (myPrize [i].Contains ("culture")) {
								m_cultureList.Remove (myPrize [i]);
						}
				}
		}


		public static string getRandomPrize(string type = "") {
				string ret = "";
				List<string> list = new List<string> { "book", "people", "culture" };
				// An empty type picks one of the three at random; an empty pool, or a type
				// matching none, returns an empty code.
				if (type == "") {
						type = list [Random.Range (0, list.Count)];
				} 

				
				if (type.Contains ("book")) {
						if (m_bookList.Count == 0) {
								ret = "";
						} else {
								ret = m_bookList [Random.Range (0, m_bookList.Count)];
						}

				} else if (type.Contains ("people")) {
						if (m_peopleList.Count == 0) {
								ret = "";
						} else {
								ret = m_peopleList [Random.Range (0, m_peopleList.Count)];
						}

				} else if (type.Contains ("culture")) {
						if (m_cultureList.Count == 0) {
								ret = "";
						} else {
								ret = m_cultureList [Random.Range (0, m_cultureList.Count)];
						}
				}

				return ret;
		}





}
