/*
 * Concrete, empty subclass that lets the BaseFSMEvents helpers be attached as a component.
 */
using UnityEngine;

public class TestEvents : BaseFSMEvents {


}
