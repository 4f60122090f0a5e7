using System;

public partial class MyLobbyManager {

	void nextStep() {
		throw new NotImplementedException();
	}
}
