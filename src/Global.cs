/*
 * Shared callback delegates, with or without a CEvent argument, plus gender, iOS dialog-result and
 * offer-wall status enums.
 */
using UnityEngine;

public delegate void DataEventHandlerFunction(CEvent e);
public delegate void EventHandlerFunction();

public enum Gender { UNKNOW = 0, MALE, FEMALE };

public enum IOSDialogResult {
	YES,
	NO,
	RATED,
	REMIND,
	DECLINED
}

public enum OfferWallBackStatus {
	none = 0,
	success = 1,
	error = 2,
}
