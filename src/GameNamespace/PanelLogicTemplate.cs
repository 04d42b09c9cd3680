/*
 * Empty PanelLogicBase subclass that overrides each of the base's seven virtual hooks with an
 * empty body, so it behaves exactly like the base class.
 */
namespace GameNamespace {
    public class PanelLogicTemplate : Pelsatia.PanelLogicBase {
        public override void Initialize() {

        }

        public override void SetLayout(Pelsatia.AspectRatio aspect) {

        }

        public override void Activate(Pelsatia.PanelActivation reason) {

        }

        public override void Enable(Pelsatia.PanelEnabling reason) {

        }

        public override void Disable(Pelsatia.PanelDisabling reason) {

        }

        public override void Deactivate(Pelsatia.PanelDeactivation reason) {

        }

        public override void Uninitialize() {

        }
    }
}
