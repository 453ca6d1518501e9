/*
 * Keeps the list of player characters in an arena. It clones characters from a shuffled pool of
 * prefab templates and spaces them evenly around a circle. It pairs each player with opponents
 * across the circle, settles duels by false starts and shoot times, and removes dead or
 * disconnected players. Reset refills the pool pfbsCopy from pfbs. Each spawn takes its template
 * out of the pool, and destroying a player puts it back. CheckPlayers settles a round, removes the
 * dead and schedules ReCreatePlayers, which turns the survivors to new places and pairs them
 * again.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System;
using UnityEngine;
using CaldaRen;
using InputHelper;

public class Players : MonoBehaviour {

	public Arena arena;
	
	public List<Transform> pfbs, pfbsCopy;
	
	public List<Player> ps;
	
	public List<Player> ais;
	
	/// <summary>
	/// Players queued by RemovePlayerByInputTypeId until RemovePlayersToRemove runs;
	/// RemoveDeadPlayers uses its own local list of the same name, not this field.
	/// </summary>
	private List<Player> psToRemove = new List<Player>();
	
	/// <summary>
	/// Rebuilt by each CheckPlayers so a player hit by several opponents gets the flash animation
	/// only on the first hit.
	/// </summary>
	private List<Player> shootedPlayers;
	
	public void Reset(){
		psToRemove.Clear();
		pfbsCopy = new List<Transform>(pfbs);
        // A random key for each template shuffles them, so pfbsCopy[0] is also a random character.
        pfbsCopy = pfbsCopy.OrderBy(x => UnityEngine.Random.value).ToList();

		ps.Clear();
		// Passing true also finds inactive children, so hidden players are destroyed too.
		foreach(Player p in GetComponentsInChildren<Player>(true)){
			Destroy(p.gameObject);
		}
	}

	public void ActivateAllPlayers(float delay = 0f) {
		StartCoroutine(ActivatePlayers(delay));
	}

    private IEnumerator ActivatePlayers(float delay = 0f){
		foreach(Player p in ps){ 
			p.Activate();
			yield return new WaitForSeconds(delay);
		}
	}
	
	public List<Player> AiPlayers () {
		List<Player> aiPs = new List<Player>();
		foreach(Player p in ps){
			if(p.isAI){ aiPs.Add(p); }
		}
		return aiPs;
	}
	
    private void RemoveAllAIPlayers()
    {
        List<Player> aiPs = AiPlayers();
        foreach (Player p in aiPs)
        {
            ps.Remove(p);
            // The template goes back to pfbsCopy, as in RemovePlayersToRemove, and the object
            // leaves the scene.
            pfbsCopy.Add(pfbs.Find(t => (t.gameObject.name + "(Clone)") == p.gameObject.name));
            DestroyImmediate(p.gameObject);
        }
    }

    public bool IsAliveAiPlayers() {
		foreach(Player p in ps){
			if(p.isAI){ return true; }
		}
		return false;
	}
	
	/// <summary>
	/// Counts only human players; with moreThanOne at least two are needed, otherwise one is
	/// enough.
	/// </summary>
	public bool IsAlivePlayers(bool moreThanOne = false) {
		int countPlayers = 0;
		foreach(Player p in ps){
			if(!p.isAI){ countPlayers += 1; }
		}
		if(moreThanOne && countPlayers > 1){ return true; }
		if(!moreThanOne && countPlayers > 0){ return true; }
		return false;
	}
	
	/// <summary>
	/// With addNew the existing AIs are removed and their templates returned first, so the new AI
	/// replaces them. With isRandom false the first pool entry is used, which Reset already
	/// shuffled.
	/// </summary>
	public void AddAI(bool addNew = false, bool isRandom = true){
		List<Player> aiPs = AiPlayers();
		if(addNew){ // add new
			RemoveAllAIPlayers(); 
		}
		
		// An empty pool returns here, since GetRandomPlayer would index an empty list.
		if(pfbsCopy.Count < 1){
			return; // default should happened
		}
		Player np = GetRandomPlayer(isRandom);
		np.isAI = true;
		ps.Add(np);
	}
	
	public void AddPlayer(InputDeviceTypes inputDeviceType, InputTypeIds inputTypeId){
		AddPlayer(inputDeviceType, inputTypeId.ToString());
	}
	
	public void AddPlayer(InputDeviceTypes inputDeviceType, string inputTypeId, Rewired.Player rp = null) {
		// When full, a Device join is refused by disconnecting the client whose id follows the
		// underscore in inputTypeId, e.g. "x_3" gives client 3.
		if(ps.Count >= arena.maxPlayers){ 
			
			if(inputDeviceType == InputDeviceTypes.Device){
			  GlobalController.instance.RemoteHostInstance().disconnectClient(Int32.Parse(inputTypeId.Split('_')[1]));
			}
			
			return; 
		}
		// A second join with the same inputTypeId is ignored, so one input can't own two
		// characters.
		if(HasPlayerWithInputTypeId(inputTypeId)){
			return;
		}
		
		Player np = GetRandomPlayer();
		
		np.inputDeviceType = inputDeviceType;
		np.inputTypeId = inputTypeId;
		
		if(inputDeviceType == InputDeviceTypes.Device){
			byte clientId = Byte.Parse(inputTypeId.Split('_')[1]);
			GlobalController.instance.RemoteHostInstance().sendStringData(clientId, np.NameIDE);
		} else {
			if(rp != null){
				np.RewiredPlayer = rp;
				np.RewiredPlayer.isPlaying = true;
			}
		}
		
		ps.Add(np);
	}
	
	public bool HasPlayerWithInputTypeId(string inputTypeId){
		foreach(Player p in ps){
			if(p.inputTypeId == inputTypeId){
			                          return true;
			                        }
		}
		return false;
	}
	
	public void SetPlayerTouchByInputTypeId(string inputTypeId, DateTime eventTime){
		
		// Touches are dropped before the game starts and while it is paused.
		if (!GameController.instance.isGameStarted || GameController.instance.isGamePaused)
        {
            return;
        }
		
		foreach(Player p in ps){
			if(p.inputTypeId == inputTypeId){
				p.TouchDown(eventTime);
			}
		}
	}
	
	public void CreatePlayers(){
		for (int i = 0; i < ps.Count; i++) {
			CreatePlayerByI(i);
		}
		SetOpponents();
	}
	
	/// <summary>
	/// Removing the chosen template from pfbsCopy keeps two players from getting the same
	/// character; the clone is parented under this object with the template's position and
	/// rotation.
	/// </summary>
	private Player GetRandomPlayer(bool isRandom = true){
		Transform playerTmp;
		if(isRandom){
			playerTmp = pfbsCopy[UnityEngine.Random.Range(0, pfbsCopy.Count)];
		} else {
			playerTmp = pfbsCopy[0];
		}
		pfbsCopy.Remove(playerTmp);
		
		Transform playerObj = (Transform)Instantiate(playerTmp, playerTmp.position, playerTmp.rotation);
		playerObj.SetParent(transform);
		
		Player p = playerObj.GetComponent<Player>();
		return p;
	}
	
	public void CreatePlayerByI(int i) {
		// Float division, so 3 players sit at 0, 120 and 240, and 7 players get even steps too.
		float angle = 360f / ps.Count;
		float rotationAngle = i * angle;
		Player p = ps[i];
		p.transform.localRotation = Quaternion.Euler(new Vector3(p.transform.localRotation.x, rotationAngle, p.transform.localRotation.z));
	}
	
	/// <summary>
	/// Shifts the target by 360 when it is more than 180 away, giving the shorter turn: current
	/// 350, target 10 gives diff 340, so 370 (20° on); current 10, target 350 gives -10.
	/// </summary>
	private float CalculateRotationAngle(float currentAngle, float targetAngle){
		float rotationAngle = targetAngle;
		float diffAngle = currentAngle - targetAngle;
		if (Mathf.Abs(diffAngle) > 180) { // rotation > 360°
			if (Mathf.Sign(diffAngle) > 0) { // currentAngle > targetAngle
				rotationAngle = 360 + targetAngle;
			} else {
				rotationAngle = targetAngle - 360;
			}
		}
		return rotationAngle;
	}
	
	/// <summary>
	/// True when no player can still shoot, including when ps is empty.
	/// </summary>
	public bool isAllPlayersShoot() {
		foreach (Player p in ps) {
			if(p.canShoot){
				return false;
			}
		}
		return true;
	}
	
	public bool canAnyPlayerShoot() {
		foreach (Player p in ps) {
			if(p.canShoot){
				return true;
			}
		}
		return false;
	}
	
	void OnDrawGizmosSelected ()
    {
		Gizmos.color = Color.red;
		foreach (Player p in ps) {
			foreach (Player o in p.opponents) {
				Gizmos.DrawLine(p.model.position, o.model.position);
			}
		}
    }
	
	/// <summary>
	/// Each player faces the one half the circle away: with 4, 0 faces 2 and 1 faces 3. With an odd
	/// count the next seat is added too: with 5, player 0 faces 2 and 3, and player 2 faces 4 and 0
	/// (5 wraps to 0).
	/// </summary>
	private void SetOpponents() {
		for (int i = 0; i < ps.Count; i++) {
			ps[i].opponents.Clear();
			int opIndex = (ps.Count / 2 + i) % ps.Count;
			
			ps[i].opponents.Add(ps[opIndex]);
			
			if (ps.Count % 2 != 0) {
				int opIndex2 = opIndex + 1;
				if (opIndex2 == ps.Count) {
					opIndex2 = 0;
				}
				ps[i].opponents.Add(ps[opIndex2]);
			}
		}
	}
	
	/// <summary>
	/// Pairs are visited from each player's side, so a duel can be checked twice; shootedPlayers
	/// keeps the flash to the first hit.
	/// </summary>
	public void CheckPlayers() {
		shootedPlayers = new List<Player>();
		foreach (Player p in ps) {
			foreach (Player o in p.opponents) {
				ManagePlayerLives(p, o);
			}
		}
		RemoveDeadPlayers();
	}
	
	private void OrderPlayersByShootTime(){
		List<Player> res = ps.OrderBy(p => p.shootTime.TotalMilliseconds).ToList();
		ps = res;
		
		double prevShootTime = 0;
		foreach (Player p in ps) {
			if(p.shootTime.TotalMilliseconds > 0 && p.shootTime.TotalMilliseconds >= prevShootTime){
				p.shootTime = p.shootTime.Add(TimeSpan.FromMilliseconds(1));
			}
			prevShootTime = p.shootTime.TotalMilliseconds;
		}
		
	}
	
	/// <summary>
	/// The opponent loses if it false-started, or if neither did and p shot first; the reverse
	/// hurts p. Both false-starting or equal times only log, and nobody takes damage.
	/// </summary>
	private void ManagePlayerLives(Player p, Player o) {
		
		if (p.falStart && o.falStart) {
			Debug.Log("1. Need Logic for Random Winners!!!");
		} 
		else if(o.falStart || (!p.falStart && p.shootTime <  o.shootTime)) {
			o.TakeDamage(!shootedPlayers.Contains(o) ); // is not already shooted -> show Flash animation
			shootedPlayers.Add(o);
		} 
		else if(p.falStart || (!o.falStart && o.shootTime < p.shootTime)) {
			p.TakeDamage(!shootedPlayers.Contains(p) ); // is not already shooted -> show Flash animation
			shootedPlayers.Add(p);
		} else {
			Debug.Log("2. Need Logic for Random Winners!!!");
		}
	}
	
	/// <summary>
	/// Picks the smallest positive shootTime; zero counts as not shot and AIs with a false start
	/// are skipped. Returns null if nobody qualifies.
	/// </summary>
	private Player GetFastestPlayer(List<Player> psList){
		Player fastestP = null;
		foreach (Player p in psList) {
			if(p.isAI && p.falStart){
				continue;
			}
			if(fastestP == null && p.shootTime.TotalMilliseconds > 0){
				fastestP = p;
			} else if (p.shootTime.TotalMilliseconds > 0 && p.shootTime < fastestP.shootTime) {
				fastestP = p;
			}
		}
		return fastestP;
	}

	/// <summary>
	/// roundPoints grows once per dead player before any points are given, so players dying in the
	/// same check score alike: from 0 with two deaths it reaches 2 and each gets 1.
	/// </summary>
	private void RemoveDeadPlayers() {
		List<Player> psToRemove = new List<Player>();
		bool isThereAnyNotOnRound = false;
		
		foreach (Player p in ps) {
			if (p.lives < 1) {
				GameController.instance.roundPoints += 1;
				psToRemove.Add(p);
				isThereAnyNotOnRound = true;
			}
		}
		foreach (Player p in psToRemove) {
			p.points += GameController.instance.roundPoints - 1;
			ps.Remove(p);
		}
		
		// A longer pause when someone died, before survivors are placed again.
		if(isThereAnyNotOnRound){
			Invoke("ReCreatePlayers", 5.0f);
		} else {
			Invoke("ReCreatePlayers", 3.0f);
		}
	}
	
	public void ReCreatePlayers(){
		// Queued disconnected players leave the list here without being destroyed.
		RemovePlayersToRemove(false);
		
		if(GameController.instance.IsGameOver(false)){
			return;
		}
		
		int realPlayersNum = ps.Count;
		// With more than three players, seats follow shooting speed so neighbours change.
		if(realPlayersNum > 3){ // if more the 3 Players -> Re-order:
		    ReorderPlayers();
		}
			
		float angle = 360f / realPlayersNum;
		for (int i = 0; i < realPlayersNum; i++) {
			float rotationAngle = i * angle;

			// CalculateRotationAngle makes each player take the shorter turn to its new angle.
			ps[i].SetNewPositionByRotation(Quaternion.Euler(new Vector3(
               ps[i].transform.rotation.x, CalculateRotationAngle(ps[i].transform.rotation.eulerAngles.y, rotationAngle),
               ps[i].transform.rotation.z)));

		}
		SetOpponents();
		GameController.instance.PlayersRecreationDone(0f);
	}
	
	private void ReorderPlayers(){
		// tmpPs is the same list as ps, so this loop empties ps while building orderedPs: fastest
		// first, then any without a valid time in their current order.
		List<Player> tmpPs = ps;
		List<Player> orderedPs = new List<Player>();
		while(tmpPs.Count > 0){
			Player fastestP = GetFastestPlayer(tmpPs);
			if(fastestP != null){
				orderedPs.Add(fastestP);
			    tmpPs.Remove(fastestP);
			} else {
				foreach(Player p in tmpPs){
					orderedPs.Add(p);
				}
				tmpPs.Clear();
			}
		}
		ps = orderedPs;
	}
	
	public void RemovePlayerByInputTypeId(string inputTypeId){

		// Searches all children, including inactive ones, not only ps; only the first match is
		// queued.
		Player[] myPs = GetComponentsInChildren<Player>(true);
		foreach (Player p in myPs) {
			if(p.inputTypeId == inputTypeId){
				p.Disconnect();
				psToRemove.Add(p);
				break;
			}
		}
		UIController uiC = UIController.Instance;
		// On the multiplayer screen only the UI is updated. Before the game starts the player is
		// removed and destroyed at once; otherwise ReCreatePlayers removes it later.
		if(uiC.current.screenID == ScreenID.MultiplayerUI){
			uiC.current.GetComponent<MultiPlayerUI>().HideUnactivePlayerUIs();
		} else if(!GameController.instance.isGameStarted){
			RemovePlayersToRemove(true);
		}
	}
	
	public void RemovePlayersToRemove(bool andDestroy = false){
		foreach(Player p in psToRemove){
			if(ps.Contains(p)){ 
			    p.Deactivate(); 
				ps.Remove(p);
			}
			if(andDestroy){
				// copy Player prefab back to pfbsCopy List!!! (to not have null reference exceptions !))):
				foreach(Transform npfb in pfbs){
				  if((npfb.gameObject.name+"(Clone)") == p.gameObject.name){
				        pfbsCopy.Add(npfb);
				  }
				}
				DestroyImmediate(p.gameObject);
			}
		}
		// The queue is kept when not destroying, so a later destroying call can still find these
		// players.
		if(andDestroy){ psToRemove.Clear(); }
	}	
}
