/*
 * Bush entity type that adds nothing to Entity's own behaviour.
 */
using UnityEngine;

public class LargeBushEntity : Entity {

}
